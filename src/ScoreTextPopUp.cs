using UnityEngine;

/// <summary>
/// The pooled score pop-up: AManager places it where points were scored and sends it the value.
/// </summary>
public class ScoreTextPopUp : MonoBehaviour
{
	void SetTextValue(int value)
	{
		TextMesh textMesh = (TextMesh)GetComponentInChildren(typeof(TextMesh));
		textMesh.text = value.ToString();
	}

	void SetTextValueMoney(int value)
	{
		TextMesh textMesh = (TextMesh)GetComponentInChildren(typeof(TextMesh));
		textMesh.text = "$" + value.ToString();
	}
}
