/*
 * Gives a TextMesh an outline made of copies tinted in outlineColor, arranged evenly on a circle
 * of radius offset around the text. The copies share one copied material. Start clears existing
 * children through UnityLib.SceneUtil.DestroyInEditMode and creates the copies. LateUpdate then
 * copies the main text to them whenever it differs from previousText. OnDisable empties the
 * copies' text, and OnEnable restores it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class OutlinedVuforiaText : MonoBehaviour
{
    [SerializeField]
    string previousText;

    private List<TextMesh> cloneMeshes;
    private TextMesh myMesh;

    Material outlineMaterial;
    bool isDisabled;

    public Color outlineColor = Color.black;
    public float offset = 0.25f;
    public int numOutlineMeshes = 4;

    void Awake()
    {
        myMesh = GetComponent<TextMesh>();

        // The material is copied here, so recolouring it for the outline copies does not touch the
        // original renderer's shared material.
        outlineMaterial = new Material(myMesh.GetComponent<Renderer>().sharedMaterial);

        cloneMeshes = new List<TextMesh>();
        
    }

    void Start()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            UnityLib.SceneUtil.DestroyInEditMode(transform.GetChild(i));
        }

        float currentAngle = 0;

        for(int i=0;i<numOutlineMeshes;i++)
        { 
            float xOffset = Mathf.Sin(currentAngle) * offset;
			float yOffset = Mathf.Cos(currentAngle) * offset;

            TextMesh cloneMesh = CreateClone(xOffset, yOffset);
            cloneMesh.transform.parent = transform;
            // Each step adds a full turn divided by the copy count. With 4 copies at 0.25, sin and
            // cos place them above, right, below and left of the text.
            currentAngle += (2.0f * Mathf.PI / numOutlineMeshes);
            cloneMeshes.Add(cloneMesh);
        }

        previousText = myMesh.text;
    }

    void OnDisable()
    {
        UpdateOutline(string.Empty);
        isDisabled = true;
    }

    void OnEnable()
    {
        // isDisabled is still true at this point, so the check cannot return early and the copies
        // are refilled. Before Start has run, cloneMeshes holds no copies yet.
        CheckUpdateOutline();
        isDisabled = false;
    }

    void LateUpdate()
    {
        CheckUpdateOutline();
    }

    public void UpdateOutline(string newText)
    {
        for (int i = 0; i < cloneMeshes.Count; ++i)
        {
            cloneMeshes[i].text = newText;
        }
    }



    void CheckUpdateOutline()
    {
        string currentMeshText = myMesh.text;

        // The text is pushed unconditionally while isDisabled is set. Otherwise it is pushed only
        // when it changed.
        if (!isDisabled && previousText == currentMeshText)
		{
			return;
		}

        UpdateOutline(currentMeshText);
        previousText = currentMeshText;
    }

    private TextMesh CreateClone(float xOffset, float yOffset)
    {
        TextMesh newTextMesh = UnityLib.SceneUtil.CreateGameObjectAtTransform<TextMesh>("Outline", transform);
        newTextMesh.text = myMesh.text;
		newTextMesh.font = myMesh.font;
        newTextMesh.fontSize = myMesh.fontSize;
        newTextMesh.fontStyle = myMesh.fontStyle;
        newTextMesh.characterSize = myMesh.characterSize;
        newTextMesh.color = outlineColor;
        newTextMesh.alignment = myMesh.alignment;
        newTextMesh.anchor = myMesh.anchor;
       
        // The offset is applied along the copy's own axes, because Translate defaults to local
        // space.
        newTextMesh.transform.Translate(new Vector3(xOffset, yOffset, 0f));

        var renderer = newTextMesh.GetComponent<MeshRenderer>();
        var materials = new Material[] { outlineMaterial };
        materials[0].color = outlineColor;
        renderer.materials = materials;
        
        newTextMesh.color = outlineColor;

        return newTextMesh;
    }
}
