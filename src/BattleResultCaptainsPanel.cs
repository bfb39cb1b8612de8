/*
 * Shows the captains of the player and the opponent as thumbnail grids on a battle-result panel.
 * OnEnable builds thumbnails from the two captain lists assigned through the properties. OnDisable
 * destroys every child of both grids, so the next enable starts from empty grids. Only captains
 * with IsOwn set are shown, grouped as army first, then navy, then airforce. The opponent grid is
 * filled only once the local player's intelligence center reaches a feature level. Below that
 * level, a lock message is shown instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleResultCaptainsPanel : BaseUI
{
    [SerializeField]
    private Transform playerCaptainsGrid;
    [SerializeField]
    private Transform opponentCaptainsGrid;
    [SerializeField]
    private Transform captainThumbnailPrefab;
    [SerializeField]
    private Text captainsLockInfoTxt;

    /// <summary>
    /// Both lists are read on enable. The player list is always read, and the opponent list is read
    /// once unlocked. FindAll is called on them directly, so each must be assigned before it is
    /// read.
    /// </summary>
    private List<CaptainInfo> m_playerCaptainList;
    private List<CaptainInfo> m_opponentCaptainList;

    void Awake()
    {
       
        base.Awake();
    }


    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Player captains are added first, then opponent captains. Neither step removes existing
    /// thumbnails; this relies on OnDisable having emptied the grids.
    /// </summary>
    private void OnEnable()
    {
        AddPlayerCaptains();
        AddOpponentCaptains();
    }

    /// <summary>
    /// Removes every thumbnail created on enable, so enabling the panel again does not stack a
    /// second set of captains in the grids.
    /// </summary>
    private void OnDisable()
    {
        foreach (Transform child in playerCaptainsGrid)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in opponentCaptainsGrid)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The list is scanned three times, once per command type, so the grid shows all army captains
    /// before the navy and airforce ones whatever their order in the list. A captain of any other
    /// command type, or with IsOwn false, is left out.
    /// </summary>
    private void AddPlayerCaptains()
    {
        List<CaptainInfo> fndArmyCaptainList = m_playerCaptainList.FindAll(x => x.CaptainCommandType == eUnitCommandType.Army && x.IsOwn == true);
        foreach (CaptainInfo captainData in fndArmyCaptainList) // Loop through List with read only
        {
            // The prefab is expected to contain a child named captain_rank with a Text and a child
            // named captain_icon with an Image, since the results of Find and GetComponent are
            // used directly.
            Transform newCaptainThumbnail = Instantiate(captainThumbnailPrefab);
            newCaptainThumbnail.name = captainData.CaptainID;
            newCaptainThumbnail.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainData.CurrentRank);
            // The image is loaded by file name from the captain listing folder under Resources.
            // When no texture is found, the icon keeps the prefab's own sprite.
            Texture2D captainImg = Resources.Load("images/captains/listing/" + captainData.CaptainImageName) as Texture2D;
            if (captainImg != null)
            {
                // The sprite covers the whole texture, with its pivot at the centre.
                newCaptainThumbnail.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(captainImg, new Rect(0, 0, captainImg.width, captainImg.height), new Vector2(0.5f, 0.5f));
            }
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // grid instead of preserving its world placement.
            newCaptainThumbnail.SetParent(playerCaptainsGrid, false);
        }

        List<CaptainInfo> fndNavyCaptainList = m_playerCaptainList.FindAll(x => x.CaptainCommandType == eUnitCommandType.Navy && x.IsOwn == true);
        foreach (CaptainInfo captainData in fndNavyCaptainList) // Loop through List with read only
        {           
            Transform newCaptainThumbnail = Instantiate(captainThumbnailPrefab);
            newCaptainThumbnail.name = captainData.CaptainID;
            newCaptainThumbnail.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainData.CurrentRank);
            Texture2D captainImg = Resources.Load("images/captains/listing/" + captainData.CaptainImageName) as Texture2D;
            if (captainImg != null)
            {
                newCaptainThumbnail.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(captainImg, new Rect(0, 0, captainImg.width, captainImg.height), new Vector2(0.5f, 0.5f));
            }
            newCaptainThumbnail.SetParent(playerCaptainsGrid, false);
        }

        List<CaptainInfo> fndAirforceCaptainList = m_playerCaptainList.FindAll(x => x.CaptainCommandType == eUnitCommandType.Airforce && x.IsOwn == true);
        foreach (CaptainInfo captainData in fndAirforceCaptainList) // Loop through List with read only
        {
            Transform newCaptainThumbnail = Instantiate(captainThumbnailPrefab);
            newCaptainThumbnail.name = captainData.CaptainID;
            newCaptainThumbnail.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainData.CurrentRank);
            Texture2D captainImg = Resources.Load("images/captains/listing/" + captainData.CaptainImageName) as Texture2D;
            if (captainImg != null)
            {
                newCaptainThumbnail.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(captainImg, new Rect(0, 0, captainImg.width, captainImg.height), new Vector2(0.5f, 0.5f));
            }
            newCaptainThumbnail.SetParent(playerCaptainsGrid, false);
        }
    }

    private void AddOpponentCaptains()
    {
        // Opponent captains need MaxUnlockFeatures of at least 3 on the local player's
        // intelligence center. At 2, the method writes the lock message with 3 as the required
        // level and returns, leaving the opponent grid empty.
        if (MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures < 3)
        {
            captainsLockInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_intel_level_required_txt"), 3);
            return;
        }
        else
        {
            // Once unlocked, the lock message is hidden and the opponent list is processed the
            // same way as the player list.
            captainsLockInfoTxt.gameObject.SetActive(false);
        }            

        List<CaptainInfo> fndArmyCaptainList = m_opponentCaptainList.FindAll(x => x.CaptainCommandType == eUnitCommandType.Army && x.IsOwn == true);
        foreach (CaptainInfo captainData in fndArmyCaptainList) // Loop through List with read only
        {
            Transform newCaptainThumbnail = Instantiate(captainThumbnailPrefab);
            newCaptainThumbnail.name = captainData.CaptainID;
            newCaptainThumbnail.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainData.CurrentRank);
            Texture2D captainImg = Resources.Load("images/captains/listing/" + captainData.CaptainImageName) as Texture2D;
            if (captainImg != null)
            {
                newCaptainThumbnail.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(captainImg, new Rect(0, 0, captainImg.width, captainImg.height), new Vector2(0.5f, 0.5f));
            }
            newCaptainThumbnail.SetParent(opponentCaptainsGrid, false);
        }

        List<CaptainInfo> fndNavyCaptainList = m_opponentCaptainList.FindAll(x => x.CaptainCommandType == eUnitCommandType.Navy && x.IsOwn == true);
        foreach (CaptainInfo captainData in fndNavyCaptainList) // Loop through List with read only
        {
            Transform newCaptainThumbnail = Instantiate(captainThumbnailPrefab);
            newCaptainThumbnail.name = captainData.CaptainID;
            newCaptainThumbnail.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainData.CurrentRank);
            Texture2D captainImg = Resources.Load("images/captains/listing/" + captainData.CaptainImageName) as Texture2D;
            if (captainImg != null)
            {
                newCaptainThumbnail.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(captainImg, new Rect(0, 0, captainImg.width, captainImg.height), new Vector2(0.5f, 0.5f));
            }
            newCaptainThumbnail.SetParent(opponentCaptainsGrid, false);
        }

        List<CaptainInfo> fndAirforceCaptainList = m_opponentCaptainList.FindAll(x => x.CaptainCommandType == eUnitCommandType.Airforce && x.IsOwn == true);
        foreach (CaptainInfo captainData in fndAirforceCaptainList) // Loop through List with read only
        {
            Transform newCaptainThumbnail = Instantiate(captainThumbnailPrefab);
            newCaptainThumbnail.name = captainData.CaptainID;
            newCaptainThumbnail.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captainData.CurrentRank);
            Texture2D captainImg = Resources.Load("images/captains/listing/" + captainData.CaptainImageName) as Texture2D;
            if (captainImg != null)
            {
                newCaptainThumbnail.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(captainImg, new Rect(0, 0, captainImg.width, captainImg.height), new Vector2(0.5f, 0.5f));
            }
            newCaptainThumbnail.SetParent(opponentCaptainsGrid, false);
        }
    }

    /// <summary>
    /// This property only stores the list; the grids change on the next enable.
    /// </summary>
    public List<CaptainInfo> PlayerCaptainList
    {
        get
        {
            return m_playerCaptainList;
        }
        set
        {
            m_playerCaptainList = value;
        }
    }

    public List<CaptainInfo> OpponentCaptainList
    {
        get
        {
            return m_opponentCaptainList;
        }
        set
        {
            m_opponentCaptainList = value;
        }
    }
}
