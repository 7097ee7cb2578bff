/*
 * Saves and loads a JSON snapshot of the player's progress and planted plots under the app's
 * persistent data path. GameData mirrors the file's keys so that LitJson's JsonMapper can fill it
 * by name on load. WriteData builds the same shape by hand from GameManager's fields and from each
 * plot's crop hierarchy. ReadData either pushes a loaded snapshot into the UICanvas texts and
 * progress slider, or, when there is no file, writes a default file with one zeroed entry per
 * plot. That default file is not shown in the UI during the same call.
 */
using UnityEngine;
using System.IO;

// LitJson模块实现Json格式，数据结构化的存储
using LitJson;

/// <summary>
/// Field names must match the JSON keys exactly, since JsonMapper.ToObject maps them by name; the
/// coin values are stored as double even though GameManager holds them as float.
/// </summary>
public class GameData
{
    public int playerLevel;
    public double totalCoin;
    public double currLevelCoin;
    public double nextLevelNeedCoin;
    public CropsAttribute[] cropsList;
}

public class DataManager : MonoBehaviour
{

    void Start()
    {
        
    }

    /// <summary>
    /// Loads the save into the UI if the file exists; otherwise it creates a default file.
    /// </summary>
    public void ReadData()
    {
        // Both branches and WriteData use this same path, so the file created here is the one
        // later read.
        string fileName = Application.persistentDataPath + "/Data/gamedata.json";

        // 判断文件是否存在
        if (File.Exists(fileName))
        {
            string note = File.ReadAllText(fileName);
            print(note);
            //json的解析工作由JsonMapper实现
            GameData data = JsonMapper.ToObject<GameData>(note);
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().textPlayerLevel.text ="等级"+data.playerLevel;

            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().textTotalCoin.text = data.totalCoin.ToString();
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().textProgress.text = data.currLevelCoin + " / " + data.nextLevelNeedCoin;
            // The slider runs from 0 to the next-level cost, so a save with currLevelCoin 30 and
            // nextLevelNeedCoin 120 shows it a quarter full.
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().upgradeProgress.maxValue = (float)data.nextLevelNeedCoin;
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().upgradeProgress.minValue = 0;
            GameManager.Instance.uiCanvas.GetComponent<UICanvas>().upgradeProgress.value = (float)data.currLevelCoin;
            foreach (CropsAttribute temp in data.cropsList)
            {
                print(Util.UnicodeToString(temp.cropsName));
            }
        }
        else
        {
            //文件不存在，创建文件
            if (!Directory.Exists(Application.persistentDataPath + "/Data"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Data");
            }
            // The default holds one entry per ground object, so a ground list of six writes six
            // zeroed crop records, with a next-level cost of 0.
            JsonData jd = new JsonData();
            jd["playerLevel"] = 1;
            jd["totalCoin"] = 0;
            jd["currLevelCoin"] = 0;
            jd["nextLevelNeedCoin"] = 0;
            jd["cropsList"] = new JsonData();
            foreach (GameObject temp in GameManager.Instance.groundList)
            {
                JsonData cropsList = new JsonData();
                cropsList["id"] = "fadfadsfadsfasdf";
                cropsList["state"] = 0;
                cropsList["cropsName"] = "";
                cropsList["level"] = 0;
                cropsList["growthCycle"] = 0;
                cropsList["outputValue"] = 0;
                cropsList["autoHarvestTimes"] = 0;
                cropsList["upgradeNeedCoin"] = 0;
                jd["cropsList"].Add(cropsList);
            }

            string str = jd.ToJson();
            StreamWriter streamWriter = new StreamWriter(Application.persistentDataPath + "/Data/gamedata.json");
            streamWriter.Write(str);
            streamWriter.Close();

        }
    }

    public void WriteData()
    {
        JsonData jd = new JsonData();
        jd["playerLevel"] = GameManager.Instance.playerLevel;
        jd["totalCoin"] = GameManager.Instance.totalCoin;
        jd["currLevelCoin"] = GameManager.Instance.currLevelCoin;
        jd["nextLevelNeedCoin"] = GameManager.Instance.nextLevelNeedCoin;
        jd["cropsList"] = new JsonData();
        // Marking the key as an array before any Add keeps it an array even if every plot below is
        // skipped.
        jd["cropsList"].SetJsonType(JsonType.Array);

        foreach (GameObject temp in GameManager.Instance.groundList)
        {
            // 没种作物的地块（全部作物已解锁）不写入
            if (temp.transform.childCount == 0)
            {
                continue;
            }
            // Expected hierarchy: the plot, then its crop parent as child 0, whose object name
            // becomes cropsName and whose CropsParent holds the level, then the Crops component on
            // that parent's child 0.
            Crops crops = temp.transform.GetChild(0).GetChild(0).GetComponent<Crops>();
            JsonData cropsList = new JsonData();
            cropsList["id"] = temp.name;
            cropsList["state"] = (int)crops.state;
            cropsList["cropsName"] = temp.transform.GetChild(0).name;
            cropsList["level"] = temp.transform.GetChild(0).GetComponent<CropsParent>().level;
            cropsList["growthCycle"] = crops.growthCycle;
            cropsList["outputValue"] = crops.outputValue;
            cropsList["autoHarvestTimes"] = crops.autoHarvestTimes;
            cropsList["upgradeNeedCoin"] = 0;
            jd["cropsList"].Add(cropsList);
        }

        string str = jd.ToJson();
        // CreateDirectory does nothing when the folder already exists, so no existence check is
        // needed before writing.
        Directory.CreateDirectory(Application.persistentDataPath + "/Data");
        // A StreamWriter opened on a path overwrites any earlier file, so each call replaces the
        // whole save.
        StreamWriter streamWriter = new StreamWriter(Application.persistentDataPath + "/Data/gamedata.json");
        streamWriter.Write(str);
        streamWriter.Close();
    }
}
