/*
 * Moves the demo's profile fields between the UI and storage. Process_LocalDataToCloud reads five
 * fields from the LocalSavedContent panel and saves them in PlayerPrefs as one colon-separated
 * string. Process_CloudDataToGame takes an array that is already split and writes a sentence built
 * from it into the CloudSavedContent panel.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

#region Class: Callback CloudSave
public class CallbackCloudSave
{
    private ScriptInterface scriptInterface;
    
    private CallbackCloudSave(){
        scriptInterface = ScriptInterface.FindObjectOfType(typeof(ScriptInterface)) as ScriptInterface;
    }
    
    private static CallbackCloudSave access = null;
    // STATIC PROPERTIES
    public static CallbackCloudSave Access{
        get{
            if(access == null){
                access = new CallbackCloudSave();
            }
            return access;
        }
    }
    
    public void Process_LocalDataToCloud()
    {
        Transform localGameObject = GameObject.Find("LocalSavedContent").transform;
        // Fields are joined in the order name, age, gender, skills, note, e.g.
        // "Ann:30:Female:Chess:Hi". A colon typed into any field adds an extra separator. Gender
        // takes the text of the selected dropdown option.
        string GamePlayData = localGameObject.Find("Name").GetComponent<InputField>().text + ":" +
                            localGameObject.Find("Age").GetComponent<InputField>().text + ":" +
                            localGameObject.Find("Gender").GetComponent<Dropdown>().options[(localGameObject.Find("Gender").GetComponent<Dropdown>().value)].text + ":" +
                            localGameObject.Find("Skills").GetComponent<InputField>().text + ":" +
                            localGameObject.Find("Note").GetComponent<InputField>().text;
        PlayerPrefs.SetString("UserGameStats", GamePlayData);

    }
    
    /// <summary>
    /// cloudData needs at least six entries: entries 1 to 5 fill the sentence and entry 0 is not
    /// read. A shorter array throws IndexOutOfRangeException.
    /// </summary>
    public void Process_CloudDataToGame(string[] cloudData)
    {
        Text CloudContentText = GameObject.Find("CloudSavedContent").transform.Find("Content").GetComponent<Text>();
        CloudContentText.text = "According to the retrieved data from cloud server.\n\n" +
            " Your name is " + cloudData[1] + " with the age of " + cloudData[2] + ". You are a " +
            cloudData[3] + ", having the skill of " + cloudData[4] + ". You also noted that " + cloudData[5] + ".";
    }
}
#endregion
