// Stand-in for Android: Java.Lang.IllegalArgumentException, thrown by the Graphics and Bluetooth stand-ins.
// (Declared here by the Graphics/Bluetooth part; fold it into the Java.Lang file if that one grows a hierarchy.)
namespace Java.Lang
{
    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string mensagem) : base(mensagem) { }
    }
}
