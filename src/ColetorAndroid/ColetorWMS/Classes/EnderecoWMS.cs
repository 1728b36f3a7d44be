namespace ColetorAndroid.ColetorWMS.Classes
{
    /// <summary>
    /// Endereço do WMS lido da etiqueta (BAIRRO-ENDERECO).
    /// </summary>
    public class EnderecoWMS
    {
        public string Bairro { get; set; }
        public string Endereco { get; set; }
    }
}
