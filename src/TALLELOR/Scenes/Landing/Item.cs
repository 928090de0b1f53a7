/*
 * Fills one landing-screen category tile from a category record: a tinted scroll-pane button, the
 * product image loaded from Resources by texture name, and the name and description texts. Init
 * must run before OnResize, which moves the Learn More label by however much the description's
 * rendered height has changed.
 */
using System;

using UnityEngine;

using TMPro;

using Zalrarix;

using Zalrarix.UI;

namespace TALLELOR.Scenes.Landing
{
public class Item : MonoBehaviour
{
	public Button button {get; private set;}

	//--- Category Description
	private TextMeshProUGUI txtCategoryDescription;
	private RectTransform txtLearnMoreRect;
	private float lastCatSize;

	public void Init(TALLELOR.Data.JSON.Category category)
	{
		this.button = GameInstance.SetupScrollpaneButton(this.transform, "OnLearnBtnClicked", null, true, Button.Type.Tint, category.name);

		Transform t = this.transform.Find("CategoryDetails");
		Sprite sprite = UnityEngine.Resources.Load<Sprite>("TALLELOR/Scenes/Landing/" + category.texture);
		this.transform.Find("Mask_Product/Img_Product").GetComponent<UnityEngine.UI.Image>().sprite = sprite;
		TextMeshProUGUI txtCategoryName = this.transform.Find("TxtCategoryName").GetComponent<TextMeshProUGUI>();

		this.txtCategoryDescription = this.transform.Find("TxtCategoryDescription").GetComponent<TextMeshProUGUI>();

		txtCategoryName.text = category.previewName;
		//---
		this.txtCategoryDescription.ForceMeshUpdate();
		// The height is taken before the description is assigned, so it is the prefab text's
		// height and the first OnResize sees the change the real description makes.
		this.lastCatSize = this.txtCategoryDescription.textBounds.size.y;
		this.txtCategoryDescription.text = category.description;
		//---

		this.txtLearnMoreRect = this.transform.Find("TxtLearnMore").GetComponent<RectTransform>();
	}

	public void OnResize()
	{
		this.txtCategoryDescription.ForceMeshUpdate();

		if(lastCatSize != this.txtCategoryDescription.textBounds.size.y)
		{
			// Example: stored 40, now 60 gives a y change of −20, moving Learn More down by the 20
			// units the description grew.
			txtLearnMoreRect.anchoredPosition += new Vector2(0.0f, lastCatSize - this.txtCategoryDescription.textBounds.size.y);

			this.lastCatSize = this.txtCategoryDescription.textBounds.size.y;
		}
	}

	public Button GetButton()
	{
		return this.button;
	}

}

}
