/*
 * Static helpers over PlayerPrefs that store the current stage under "current_stage" and a
 * first-run flag under "first".
 */
using UnityEngine;

public class GameSharePref {


    public static int GetCurrentStage()
    {
        return PlayerPrefs.GetInt("current_stage");
    }

    public static void SetCurrentStage(int stage)
    {
        PlayerPrefs.SetInt("current_stage", stage);
    }

    /// <summary>
    /// An unset key reads as 0, so this is false until SetFirst stores 1; GetCurrentStage likewise
    /// returns 0 before any stage is saved.
    /// </summary>
    public static bool IsFirst
    {
        get
        {
            return PlayerPrefs.GetInt("first") == 1 ? true : false;
        }

    }

    public static void SetFirst()
    {
        PlayerPrefs.SetInt("first",1);
    }

}
