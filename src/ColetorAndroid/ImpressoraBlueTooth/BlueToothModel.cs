/*
 * Pairs a device name with its MAC address; ToString gives the two-line row text.
 */
namespace ColetorAndroid.ImpressoraBlueTooth
{
    public class BlueToothModel
    {
        public string Nome { get; set; }
        public string EnderecoMac { get; set; }

        public override string ToString()
        {
            return Nome + "\n" + EnderecoMac;
        }
    }
}
