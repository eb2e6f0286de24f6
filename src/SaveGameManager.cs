/*
 * Registers itself with MasterManager in Awake and moves config, game and stats data to and from
 * three ES3 keys. LoadUserConfig fills CurrentData only when all three keys exist and returns
 * whether it did; language detection runs either way. ResetUserConfig deletes the ES3 save file,
 * reassigns CurrentData from the value captured in Awake, and exits to desktop.
 */
using UnityEngine;

public class SaveGameManager : MonoBehaviour
{
    //Vars
    public UserData CurrentData = new UserData();
    UserData defaultData;
    //Vars

    void Awake()
    {
        MasterManager.SaveGameManager = this;
        defaultData = CurrentData;
    }

    public bool LoadUserConfig()
    {
        if (ES3.KeyExists("RMSP_Config") && ES3.KeyExists("RMSP_Game") && ES3.KeyExists("RMSP_Stats"))
        {
            CurrentData.GameConfig = ES3.Load<UserData.Config>("RMSP_Config");
            CurrentData.GameData = ES3.Load<UserData.Game>("RMSP_Game");
            CurrentData.GameStats = ES3.Load<UserData.Stats>("RMSP_Stats");

            MasterManager.LocalizationManager.DetectLanguage();
            return true;
        }

        MasterManager.LocalizationManager.DetectLanguage();
        Debug.Log("Config data doesn't exists");
        return false;
    }

    public void SaveUserConfig()
    {
        ES3.Save("RMSP_Config", CurrentData.GameConfig);
        ES3.Save("RMSP_Game", CurrentData.GameData);
        ES3.Save("RMSP_Stats", CurrentData.GameStats);
        Debug.Log("Saving Data...");
    }

    public void ResetUserConfig()
    {
        MasterManager.Menu.ToggleMenu(false);
        ES3.DeleteFile();
        CurrentData = defaultData;
        MasterManager.Menu.ExitToDesktop();
        Debug.Log("Save Data Removed");
    }
}
