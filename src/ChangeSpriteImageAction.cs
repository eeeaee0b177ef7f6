using UnityEngine;

public class ChangeSpriteImageAction : BaseActionHolder {

    // The renderer whose sprite image we want to change
    public SpriteRenderer rendererToChange;

    // The image we want to set the renderer to
    public Sprite newSprite;

    public override void ExecuteAction()
    {
        // #include perform an action block at the start of every action holder
        base.ExecuteAction();

        // if we don't have a renderer already set in the editor, get the one one the current game object
        if(rendererToChange == null)
        {
            // The lookup is stored in the field, so later calls reuse this renderer instead of
            // searching again.
            rendererToChange = this.GetComponent<SpriteRenderer>();
        }

        // Simply replace the image
        rendererToChange.sprite = newSprite;
    }
}
