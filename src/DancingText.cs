/*
 * Animates a TextMesh every frame by wrapping each character of the stored text in a rich-text
 * size tag. The size follows a sine wave that moves along the letters and over time.
 */
using System.Text;
using UnityEngine;

public class DancingText : MonoBehaviour
{
	public TextMesh textObject;
	
	public float minSize = 10f;
	public float maxSize = 20f;
	
	public float speed = 10.0f;
	public float letterDistance = 1.0f;
	
	public string originalText;
	
	private float sinOffset;
	
	void Start ()
	{
		if(textObject == null)
		{
			textObject = gameObject.GetComponent(typeof(TextMesh)) as TextMesh;
		}
		
		if(string.IsNullOrEmpty(originalText))
		{
			originalText = textObject.text;
		}
		
		textObject.richText = true;
		
		sinOffset = maxSize;
	}
	
	void Update ()
	{
		sinOffset += speed * Time.deltaTime;
		
		StringBuilder builder = new StringBuilder();
		
		for (int i = 0; i < originalText.Length; ++i)
		{
			// The sine's -1..1 range is mapped to 0..1, then to minSize..maxSize, and rounded.
			// With sizes 10 and 20, a sine of 0 gives 15.
			float size = Mathf.RoundToInt((Mathf.Sin (sinOffset + (i*letterDistance)) + 1f)/2f * (maxSize - minSize) + minSize);
			builder.Append("<size=");
			builder.Append(size);
			builder.Append(">");
			builder.Append(originalText[i]);
			builder.Append("</size>");
		}
		
		textObject.text = builder.ToString();
	}
}
