// Stand-in for the MasterAudio plug-in (DarkTonic.MasterAudio.MasterAudio): there is no audio device
// here, so a sound played is logged by its name.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static void PlaySound(string sType, float volumePercentage = 1f) => UnityEngine.Debug.Log("sound: " + sType);
    }
}
