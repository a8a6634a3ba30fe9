/*
 * Keeps an image's fill amount equal to the XP percentage and updates it on each OnXpChanged.
 * Subscribing in Start relies on XPManager having set Instance in its Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class XPFillUI : MonoBehaviour
{
    [SerializeField] private Image image;
    private void Start()
    {
        XPManager.Instance.OnXpChanged += XpManager_OnXpChanged;
    }

    private void XpManager_OnXpChanged(object sender, System.EventArgs e)
    {
        Debug.Log(XPManager.Instance.GetXpPercentage());
        image.fillAmount = XPManager.Instance.GetXpPercentage();
    }
}
