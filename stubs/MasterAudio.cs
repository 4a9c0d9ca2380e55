// Stand-in for the DarkTonic MasterAudio audio device: sound groups are asked for by name and nothing plays.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static void PlaySound(string sType)
        {
        }

        public static void StopAllOfSound(string sType)
        {
        }
    }
}
