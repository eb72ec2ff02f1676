// Stand-in for the engine's Android Java bridge (the device is not rebuilt): the one call the game
// makes, the current activity's moveTaskToBack, sends the app to the background as Android does
// (OnApplicationPause(true)).
using Stubs;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("Android activity: " + methodName);
            if (methodName == "moveTaskToBack")
                Engine.Pause(true);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }
    }
}
