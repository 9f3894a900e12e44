// Stand-in for EasyMobile's StoreReview (native "rate this app" popup): a request is logged and counted; as with
// the module's default annual cap, at most 3 requests are allowed.
using UnityEngine;

namespace EasyMobile
{
    public static class StoreReview
    {
        const int ANNUAL_CAP = 3;
        static int s_requests;

        static StoreReview()
        {
            EngineLoop.OnReset += () => s_requests = 0;
        }

        public static bool CanRequestRating()
        {
            return s_requests < ANNUAL_CAP;
        }

        public static void RequestRating()
        {
            if (!CanRequestRating()) return;
            s_requests++;
            Debug.Log("[StoreReview] rating requested");
        }
    }
}
