// Stand-in for ZXing's Unity build's BarcodeReader: ZXing.Net's net10 build has only
// BarcodeReaderGeneric, which does the decoding.
namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric { }
}
