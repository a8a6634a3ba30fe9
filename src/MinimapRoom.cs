/*
 * Drives one room icon on the minimap. It shows a number, toggles a highlight marker, dims the
 * icon when shown, and picks a symbol sprite for special room types.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static RoomGenerator;

public class MinimapRoom : MonoBehaviour
{
    private bool isVisited = false;

    [SerializeField]
    private Image image;

    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField] private GameObject selected;

    [SerializeField] private GameObject roomSymbol;
    [SerializeField] private Sprite[] roomSymbols;

    public void SetText(int index)
    {
        text.text = index.ToString();
    }

    public void Show()
    {
        selected.SetActive(true);
        // Sets the icon to grey at alpha 128 of 255. Hide does not undo this, so the icon stays
        // dimmed after the marker is cleared.
        image.GetComponent<Image>().color = new Color32(91, 91, 91, 128);
    }

    public void Hide()
    {
        selected.SetActive(false);
    }

    public void SetSymbol(RoomType roomType)
    {
        // roomSymbols must be ordered Boss, Shop, Treasure, Challange. Any other type, such as
        // Regular, leaves the symbol image as it was.
        switch(roomType)
        {
            case RoomType.Boss:
                roomSymbol.GetComponent<Image>().sprite = roomSymbols[0];
                roomSymbol.GetComponent<Image>().enabled = true;
                return;
            case RoomType.Shop:
                roomSymbol.GetComponent<Image>().sprite = roomSymbols[1];
                roomSymbol.GetComponent<Image>().enabled = true;
                return;
            case RoomType.Treasure:
                roomSymbol.GetComponent<Image>().sprite = roomSymbols[2];
                roomSymbol.GetComponent<Image>().enabled = true;
                return;
            case RoomType.Challange:
                roomSymbol.GetComponent<Image>().sprite = roomSymbols[3];
                roomSymbol.GetComponent<Image>().enabled = true;
                return;
        }
    }
}
