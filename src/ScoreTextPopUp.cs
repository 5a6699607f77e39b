using UnityEngine;
using System.Collections;

/// <summary>
/// The pooled score pop-up: AManager places it where points were scored, shows it and sends it the
/// value; it hides itself again after a moment, since nothing else returns it to the pool.
/// </summary>
public class ScoreTextPopUp : MonoBehaviour
{
	void OnEnable()
	{
		StartCoroutine(Hide());
	}

	IEnumerator Hide()
	{
		yield return new WaitForSeconds(1.0f);
		gameObject.SetActiveRecursively(false);
	}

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
