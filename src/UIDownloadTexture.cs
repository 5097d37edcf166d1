using UnityEngine;
using System.Collections;

/// <summary>
/// The promo image of the new game link. Setting URL downloads it; the popup can show it once it
/// has arrived, until it is closed.
/// </summary>
public class UIDownloadTexture : MonoBehaviour
{
    public GameObject popup;
    public UITexture texture;

    [SerializeField] string _url;
    bool _loaded;
    bool _closed;

    public string URL
    {
        get
        {
            return _url;
        }
        set
        {
            _url = value;
            Reload();
        }
    }

    public void Reload()
    {
        _loaded = false;
        StartCoroutine(Download(_url));
    }

    IEnumerator Download(string url)
    {
        var www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            texture.mainTexture = www.texture;
            _loaded = true;
        }
    }

    public bool IsReady()
    {
        return _loaded && !_closed;
    }

    public void ActiveNewGameLink()
    {
        popup.SetActive(true);
    }

    public void CloseNewGameLink()
    {
        _closed = true;
        popup.SetActive(false);
    }
}
