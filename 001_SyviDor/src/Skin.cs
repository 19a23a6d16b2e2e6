/*
 * Drives one skin tile in the store: its State decides whether the lock overlay shows, what the
 * button says and what a tap does. A tap on a locked tile asks the parent SkinManager to unlock
 * the skin. A tap on an unlocked tile selects it, saves the choice through PlayerService and has
 * SkinManager unselect every other skin. SkinManager sets State from saved prefs and then calls
 * ProcessState, so the public fields must be assigned before that.
 */
using UnityEngine;
using UnityEngine.UI;
using WeldaTix;

internal class Skin : MonoBehaviour
{
    public SkinState State;
    public Skins SkinID;
    public GameObject Lock;
    public Button _BuyButton;
    public Text buttonText;

    public void ProcessState()
    {
        if (State == SkinState.UnLocked)
        {
            Lock.SetActive(false);
            buttonText.text = "Tap To Select";
            _BuyButton.onClick.RemoveAllListeners();
            _BuyButton.onClick.AddListener(() =>
            {
                if (State == SkinState.UnLocked)
                {
                    Select();
                    gameObject.GetComponentInParent<SkinManager>().PostSelect(SkinID);
                }
            });
        }
        else if (State == SkinState.Locked)
        {
            Lock.SetActive(true);
            _BuyButton.onClick.RemoveAllListeners();
            _BuyButton.onClick.AddListener(() =>
            {
                gameObject.GetComponentInParent<SkinManager>().ProcessSkinUnlock(SkinID);
            });
        }
        else if (State == SkinState.Selected)
        {
            Lock.SetActive(false);
            buttonText.text = "Selected";
            _BuyButton.onClick.RemoveAllListeners();
            // A tile that starts Selected gets the same handler as an unlocked one. It does
            // nothing while Selected, but once PostSelect unselects this skin its State is
            // UnLocked, so the next tap selects it again.
            _BuyButton.onClick.AddListener(() =>
            {
                if (State == SkinState.UnLocked)
                {
                    Select();
                    gameObject.GetComponentInParent<SkinManager>().PostSelect(SkinID);
                }
            });
        }
    }

    public void Unlock()
    {
        State = SkinState.UnLocked;
        Lock.SetActive(false);
        // Select turns UnLocked into Selected here. The Select that PostSelect then calls on this
        // skin finds it already Selected and does nothing.
        Select();
        gameObject.GetComponentInParent<SkinManager>().PostSelect(SkinID);
        _BuyButton.onClick.RemoveAllListeners();
        _BuyButton.onClick.AddListener(() =>
        {
            if (State == SkinState.UnLocked)
            {
                Select();
                gameObject.GetComponentInParent<SkinManager>().PostSelect(SkinID);
            }
        });
    }
    public void Select()
    {
        if (State == SkinState.UnLocked)
        {
            State = SkinState.Selected;
            buttonText.text = "Selected";

            ServiceManager.GetService<PlayerService>().SetSkin(this.SkinID);
        }
    }

    public void UnSelect()
    {
        if (State == SkinState.Selected)
        {
            State = SkinState.UnLocked;
            buttonText.text = "Tap To Select";
        }
    }
}
