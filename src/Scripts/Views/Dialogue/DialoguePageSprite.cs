/*
 * Chooses a page indicator sprite: one fixed sprite for a single page, otherwise an entry from the
 * two- or three-page array indexed by the zero-based current page.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialoguePageSprite : MonoBehaviour
{
    public Image image;
    public Sprite oneofoneSprite;
    public Sprite[] twoPageSprites;
    public Sprite[] threePageSprites;

    public void setPages(int current, int max)
    {
        if (max == 1)
        {
            this.image.sprite = this.oneofoneSprite;
        }
        else if (max == 2)
        {
            this.image.sprite = this.twoPageSprites[current];
        }
        else
        {
            // Any max other than 1 or 2 uses the three-page set, so current must be a valid index
            // into that array.
            this.image.sprite = this.threePageSprites[current];
        }


    }
}
