/*
 * Runs in the loading scene. It resets per-launch PlayerPrefs flags and writes defaults only for
 * keys not yet saved. It then shows a localized loading label and a random icon, starts the
 * UmengManager, UnityAdsScripte and TapDB services, and loads build index 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;

public class InitScene : MonoBehaviour
{
    public bool clearData;
    public GameObject unityAds;
    public GameObject umeng;


    public Sprite[] iconList;
    public Image icon;

    private void Awake()
    {
        // With clearData ticked, every saved key is wiped first, so the defaults below apply as on
        // a fresh install.
        if (clearData)
        {
            PlayerPrefs.DeleteAll();
        }

        PlayerPrefs.SetInt("clickTimes", 5);

        // Both challenge flags are cleared on launch, so a fresh start does not open in a
        // challenge mode.
        PlayerPrefs.SetInt("isTiaozhan", 0);
        PlayerPrefs.SetInt("isNormalTiaozhan", 0);
        PlayerPrefs.SetInt("offlinelocked", 1);
        // Writing back the stored value, or 1 when absent, keeps an earned level and saves the
        // default for keys never set.
        PlayerPrefs.SetInt("offlinesensibility", PlayerPrefs.GetInt("offlinesensibility", 1));

        PlayerPrefs.SetInt("moreoutputsensibility", PlayerPrefs.GetInt("moreoutputsensibility", 1));
        PlayerPrefs.SetInt("doubleoutputsensibility", PlayerPrefs.GetInt("doubleoutputsensibility", 1));

        PlayerPrefs.SetInt("tzfail", 0);
        PlayerPrefs.SetInt("knifeIndex0state", PlayerPrefs.GetInt("knifeIndex0state", 2));


        if (!Util.SystemLanguage())
        {
            GameObject.Find("Text").GetComponent<Text>().text = "Loading...";
        }
        else
        {
            GameObject.Find("Text").GetComponent<Text>().text = "正在加载...";
        }

        // The int overload of Random.Range excludes its maximum, so any index from 0 to Length - 1
        // can be picked.
        icon.sprite = iconList[UnityEngine.Random.Range(0, iconList.Length)];
        Color32 color = new Color32(255,255,255,255);
        icon.gameObject.SetActive(true);
        // Fades the icon to opaque white over 0.2 s.
        icon.DOColor(color, 0.2f);

        umeng.GetComponent<UmengManager>().Init();
        unityAds.GetComponent<UnityAdsScripte>().Init();
        TapDB.onStart("YOUR_TAPDB_APP_ID", "Taptap", "",false);
        // Loads build index 1 only after the services above are started.
        SceneManager.LoadScene(1);
    }
}
