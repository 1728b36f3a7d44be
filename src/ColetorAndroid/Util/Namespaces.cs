// Namespaces que arquivos do projeto importam sem usar nenhum tipo deles. Um namespace só existe
// com um tipo dentro, então cada um tem este marcador vazio para que os "using" resolvam.
namespace ColetorAndroid.Modelo { static class Importado { } }
namespace ColetorAndroid.Andoid.Negocio { static class Importado { } }
namespace ColetorAndroid.WMS.Classes { static class Importado { } }
namespace ColetorAndroid.WMS.DB { static class Importado { } }
namespace ColetorAndroid.Formularios { static class Importado { } }
namespace ColetorAndroid.ColetorComercial.Services { static class Importado { } }
namespace ColetorAndroid.ColetorComercial.Formularios.Classes.Create_Pedido { static class Importado { } }
namespace ColetorAndroid.Interfaces { static class Importado { } }
namespace ColetorAndroid.Services { static class Importado { } }
