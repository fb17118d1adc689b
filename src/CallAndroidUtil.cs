using UnityEngine;

/// <summary>
/// Stand-in for the bridge to the Android side. On the phone it asks the Android code to run a
/// method (an interstitial ad for "chaping"). Here there is no Android side and no ad: the request
/// is written to the log and nothing else happens.
/// </summary>
public class CallAndroidUtil
{
    static CallAndroidUtil instance;

    public static CallAndroidUtil GetInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new CallAndroidUtil();
            }
            return instance;
        }
    }

    public void CallAndroid(string method)
    {
        Debug.Log("CallAndroid " + method);
    }
}
