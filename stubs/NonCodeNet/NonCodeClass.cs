// Stand-in for the NonCodeNet charset-detection library, which no package registry serves.
// It hands the detection on to UTF.Unknown and returns a name that Encoding.GetEncoding takes.
namespace NonCodeNet
{
    using UtfUnknown;

    public class NonCodeClass
    {
        public string GetCodeName(ref byte[] buf, bool isStrict)
        {
            DetectionResult result = CharsetDetector.DetectFromBytes(buf);
            // Nothing to go by (an empty file): the statements this reads are Japanese.
            if (result.Detected == null || result.Detected.Encoding == null)
            {
                return "Shift_JIS";
            }
            string name = result.Detected.Encoding.WebName;
            return name == "utf-8" ? "UTF8" : name;
        }
    }
}
