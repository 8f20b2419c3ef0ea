/*
 * UI icon with a main image and a child overlay image, identified by an id and a type string.
 * SetLock reads the saved level for that id from GameSave according to the type and shows the
 * overlay only while the level is not above 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleIcon : MonoBehaviour
{
    [SerializeField] protected Image iconImage;
    [SerializeField] protected Image childImage;

    /// <summary>
    /// Defaults to −1 and "default" until a caller sets Id and Type.
    /// </summary>
    private int id = -1;
    private string type = "default";

    public int Id {
        get { return id; }
        set { this.id = value; }    
    }

    public string Type {
        get { return type; }
        set { this.type = value; }    
    }

    public virtual void SetIconImage(Sprite newImage)
    {
        iconImage.sprite = newImage;
    }

    public void SetLockImage(Sprite newImage)
    {
        childImage.sprite = newImage;
    }

    public void SetLock()
    {
        // Only "master", "artifact" and "weapon" consult GameSave; any other type leaves the
        // overlay's enabled state unchanged.
        switch (type)
        {
            case "master":
                if(GameSave.GetHeroLevel(id) > 0)
                {
                    this.childImage.enabled = false;
                }
                else
                {
                    this.childImage.enabled = true;
                }
            break;
            
            case "artifact":
                if(GameSave.GetArtifactLevel(id) > 0)
                {
                    this.childImage.enabled = false;
                }
                else
                {
                    this.childImage.enabled = true;
                }
            break;

            case "weapon":
                if(GameSave.GetWeaponLevel(id) > 0)
                {
                    this.childImage.enabled = false;
                }
                else
                {
                    this.childImage.enabled = true;
                    childImage.rectTransform.offsetMin = new Vector2(0,0);
                    childImage.rectTransform.offsetMax = new Vector2(0,0);
                }
            break;
        }

        // Runs for every type, including unknown ones, extending the overlay one unit past the
        // icon on each side.
        childImage.rectTransform.offsetMin = new Vector2(-1,-1);
        childImage.rectTransform.offsetMax = new Vector2(1,1);                
    }
}
