/*
 * Uploads local JSON data tables to the GameSparks backend. Awake installs internalSetting as the
 * shared GameSparksSettings instance, and Start replaces it with the settings of a GameSparksUnity
 * component on the same object when one is present. UpdateAll logs in with a custom ID and then
 * starts a coroutine. The coroutine reads every .json file under the project's DataTable folder,
 * skips tables not named in tableList, and sends each remaining table through the
 * CC_UpdateDataTable event. Requests go one at a time: each waits for its response before the next
 * starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Stratosphere;

public class GameSparksDataUpdater : MonoBehaviour
{
	[SerializeField] private List<string> tableList;
	[SerializeField] private GameSparksSettings internalSetting;

	void Awake()
	{
		//copy settings to internal static reference so we dont overwrite our main settings eh.
		GameSparksSettings.SetInstance(internalSetting);
		
		var image = GameObject.Find("UpdateAll");
		if (image)
		{
			var img = image.GetComponent<Image>();
			if(img)
				img.color = Color.green;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		var gsUnity = GetComponent<GameSparksUnity>();
		if(gsUnity)
		{
			// Start runs after Awake, so this overrides internalSetting and turns on the preview
			// and debug flags.
			GameSparksSettings.SetInstance(gsUnity.settings);
			GameSparksSettings.PreviewBuild = true;
			GameSparksSettings.DebugBuild = true;
		}
	}

    public void UpdateAll()
	{
        BackendAPIWrapper.LoginWithCustomID(new LoginWithCustomIDRequest(), (LoginResult result) =>
        {
            StartCoroutine(UpdateAllDataTable());
        });
	}
    
    IEnumerator UpdateAllDataTable()
    {
        string path = Application.dataPath + "/DataTable";
        var dirInfo = new DirectoryInfo(path);
        FileInfo[] files = dirInfo.GetFiles("*.json");
        foreach (FileInfo file in files)
        {

            string localPath = file.FullName;
            var stream = file.OpenRead();
            var sReader = new StreamReader(stream);
            string str = sReader.ReadToEnd();
            string tableName = Path.GetFileNameWithoutExtension(file.Name);


            // Find returns null for a name missing from tableList, so such files are read but
            // never sent.
            var found = tableList.Find(x => x == tableName);
            if (!string.IsNullOrEmpty(found))
            {
                LogUtil.Info("[SSLog] Uploading table:" + tableName);

                object obj = Json.Deserialize(str);
                const int maxDataSize = 100000;
                // Only a top-level JSON array can be split; an oversized file of another shape is
                // not sent at all.
                if (str.Length > maxDataSize)
                {
                    // if datasize is bigger than max size that can be sent through logEventRequest...
                    // split the list to subLists to send it multiple times.
                    var lst = obj as List<object>;
                    if (lst != null)
                    {
                        int rem = 0;
                        int quotient = System.Math.DivRem(str.Length, maxDataSize, out rem);
                        // Chunk count is kept above the size ratio; a 250000-character list of 800
                        // entries gives quotient 2, so chunkSize is 800 / 4 = 200.
                        int chunkSize = lst.Count /(quotient + 2) ;

                        List<List<object>> lstLst = lst.ChunkBy(chunkSize);
                        if (lstLst != null)
                        {
                            for (int i=0; i<lstLst.Count; i++)
                            {
                                string newStr = Json.Serialize(lstLst[i]);
                                // The first chunk is sent with append "0" and every later chunk
                                // with "1", so the uploaded parts are combined into one table.
                                yield return SendUpdateRequest(tableName, newStr, (i == 0) ? false : true);
                            }
                        }
                    }
                }
                else
                {
                    string newStr = Json.Serialize(obj);
                    yield return SendUpdateRequest(tableName, newStr, false);
                }
            }
        }

        yield return null;
    }

    IEnumerator SendUpdateRequest(string tableName, string jsonData, bool bAppend)
    {
        bool done = false;

        new LogEventRequest().SetEventKey("CC_UpdateDataTable")
                    .SetEventAttribute("tableName", tableName)
                    .SetEventAttribute("data", jsonData)
                    .SetEventAttribute("append", bAppend? "1" : "0")
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                            Debug.LogError("[SSLog] UpdateDataTable failed:table " + tableName);
                            Debug.LogError(response.Errors.ToString());
                        }

                        // done is set on both success and error, so a failed request still lets
                        // the upload continue.
                        done = true;
                    });

        yield return new WaitUntil(() => done == true);
    }

}
