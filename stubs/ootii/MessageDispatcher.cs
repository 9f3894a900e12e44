// Stand-in for com.ootii.Messages (ootii's message dispatcher for Unity). src/ only imports the namespace
// (DraggableCharm) and sends or listens to no message, so the dispatcher is here without members.
namespace com.ootii.Messages
{
    public static class MessageDispatcher { }
}
