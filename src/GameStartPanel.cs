/*
 * Runs the title screen. On Awake it loads asset bundles, config data, tag helpers and the account
 * file in a chained callback sequence, then creates the main panel and shows itself. Start and
 * continue actions wait for that chain through isConfigReady. Starting a new game over an existing
 * save first asks for confirmation through messageObj. Confirming may archive the old run into
 * history before clearing it and starting over.
 */
using UnityEngine;

public class GameStartPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. MainPanel.Instance reads mainPanel through it, so that stays null until the
    /// load chain finishes.
    /// </summary>
    public static GameStartPanel Instance;

    public RankPanel rankPanel;
    public GameObject mainPanelobj;
    [HideInInspector]
    public MainPanel mainPanel;

    public UILabel verLabel;
    public GameObject continuGameBtn;

    bool isConfigReady;

    public GameObject messageObj;
    public GameObject authorObj;

    public void Awake()
    {
        Instance = this;

        verLabel.text = "version: " + Application.version;

        // Each step starts only in the previous step's completion callback, so the account file is
        // read after configs and tag data exist.
        Utility.SingletonMonoBehaviour<AssetBundleLoadManager>.Instance.InitAssetsManager(() =>
        {
            Utility.Singleton<ConfigDataManager>.Instance.Init(() =>
            {
                TagConfigHelper.InitHelper();
                Utility.Singleton<AccountFileInfo>.Instance.Init(() =>
                {
                    mainPanel = Instantiate(mainPanelobj, transform.parent).GetComponent<MainPanel>();
                    isConfigReady = true;
                    OpenPanel();
                });
            });
        });

    }
    public void OpenPanel()
    {
        gameObject.SetActive(true);
        // Continue is offered only when the account holds a saved run.
        continuGameBtn.gameObject.SetActive(Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo != null);
    }

    void ClosePanel()
    {
        gameObject.SetActive(false);
    }
    public void Click_ContinueGame()
    {
        if (isConfigReady)
        {
            ClosePanel();
            mainPanel.SetActive(true);
            GameControler.Instance.StartGameInfo(Utility.Singleton<AccountFileInfo>.Instance.settingInfo);
        }
    }

    public void Click_StartGame()
    {
        if (isConfigReady)
        {
            // An existing save needs confirmation; with no save, the new game starts at once.
            if (Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo != null)
            {
                messageObj.SetActive(true);
            }
            else
            {
                Click_StartGame_Ok();
            }


        }
    }
    public void Click_StartGame_Ok()
    {
        messageObj.SetActive(false);
        ClosePanel();
        mainPanel.SetActive(true);
        if (Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo != null)
        {
            // Only runs with at least 9 entries in recordTime are reduced with SaveSimple and kept
            // in historyGroupEntity; shorter runs are discarded.
            if (Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo.playerGroupData.recordTime.Count >= 9)
            {
				Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo.playerGroupData.SaveSimple();
				Utility.Singleton<AccountFileInfo>.Instance.settingInfo.historyGroupEntity.Add(Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo.playerGroupData);
			}
            Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo = null;
            Utility.Singleton<AccountFileInfo>.Instance.Save();
        }
        // Also clears it when there was no save, so StartGameInfo always receives settings with no
        // saved run.
        Utility.Singleton<AccountFileInfo>.Instance.settingInfo.datainfo = null;
        GameControler.Instance.StartGameInfo(Utility.Singleton<AccountFileInfo>.Instance.settingInfo);
    }
    public void Click_StartGame_Cancel()
    {
        messageObj.SetActive(false);

    }
    public void Click_Rank()
    {
        rankPanel.OpenPanel();
    }
    public void Click_AuthorInfo()
    {
        authorObj.SetActive(true);
    }
    public void Click_QuitAuthorInfo()
    {
        authorObj.SetActive(false);
    }
    public void Click_QuitGame()
    {
        Application.Quit();
    }
}
