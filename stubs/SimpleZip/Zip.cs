// Stand-in for Simple Zip (Hippo's asset, namespace Assets.SimpleZip): text compressed with GZip (UTF-8) and
// carried as Base64, as DataController stores its save data. Done for real with System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Assets.SimpleZip
{
    public static class Zip
    {
        public static string CompressToString(string text)
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        public static string Decompress(string value)
        {
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(value)), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
