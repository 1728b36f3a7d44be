namespace ColetorAndroid.ColetorLoja.Entidades.EtiquetaEletronicaHanshow
{
    /// <summary>Um lote de vínculos de etiquetas para a integração Hanshow.</summary>
    public class Bind
    {
        public string BatchNo { get; set; }
        public string CustomerStoreCode { get; set; }
        public string StoreCode { get; set; }
        public BindItem[] Items { get; set; }
    }

    /// <summary>Um vínculo de etiqueta (EslId) a um produto (Sku).</summary>
    public class BindItem
    {
        public string CustomerStoreCode { get; set; }
        public string EslId { get; set; }
        public string IISCOMMAND { get; set; }
        public string Sku { get; set; }
        public string StoreCode { get; set; }
    }

    /// <summary>O corpo de uma resposta de erro da integração.</summary>
    public class ResponseErrorMessage
    {
        public string Message { get; set; }
    }
}
