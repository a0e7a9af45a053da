using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

//класс шкалы брони на UI
public class Bar : MonoBehaviour
{
    public int total = 8;
    public Image startBarTile;
    public Image onTiles;
    public Sprite availableSprite;
    public Sprite unavailableSprite;

    private Image[] backgrounds;
    private Image[] childsBgs;
    bool initialized;

    [SerializeField] private int fill;
    [SerializeField] private int maxValue;

    /// <summary>
    /// Shows the inner image of the first fill tiles. Values above total show all, and zero or less
    /// shows none. Before Initialize only the field changes.
    /// </summary>
    public int Fill
    {
        get { return fill; }
        set
        {
            fill = value;

            if (initialized)
            {
                //заполнение ячеек в зависимости от значения fill
                for (int i = 0; i < childsBgs.Length; i++)
                    childsBgs[i].gameObject.SetActive(i < fill);
            }
        }
    }

    /// <summary>
    /// Tiles below maxValue get availableSprite and the rest unavailableSprite. maxValue must not
    /// exceed total.
    /// </summary>
    public int MaxValue
    {
        get { return maxValue; }
        set
        {
            maxValue = value;

            if (initialized && unavailableSprite != null)
            {
                //спрайты цельных и не цельных ячеек
                for (int i = 0; i < maxValue; i++)
                    backgrounds[i].sprite = availableSprite;
                for (int i = maxValue; i < backgrounds.Length; i++)
                    backgrounds[i].sprite = unavailableSprite;
            }
        }
    }

    private void Awake()
    {
        Initialize();
    }

    //создаёт total ячеек копированием первой в её родителе
    public void Initialize()
    {
        if (!initialized)
        {
            backgrounds = new Image[total];
            backgrounds[0] = startBarTile;
            for (int i = 1; i < total; i++)
                backgrounds[i] = Instantiate(backgrounds[0], backgrounds[0].transform.parent);

            childsBgs = new Image[total];
            for (int i = 0; i < childsBgs.Length; i++)
                childsBgs[i] = backgrounds[i].transform.GetChild(0).GetComponent<Image>();

            // initialized is set before Fill and MaxValue, so those setters run their loops here.
            initialized = true;
            Fill = 0;
            MaxValue = childsBgs.Length;
        }
    }
}
