/*
 * Fills one row of the category list from a pump record. The row gets a scroll-pane button whose
 * up-argument is the pump's part number, a product sprite loaded from Resources under the
 * category's folder, and name and description texts. The description is nudged down when the name
 * grows.
 */
using UnityEngine;

using Zalrarix.UI;

namespace TALLELOR.Scenes.Category
{
	public class Item : MonoBehaviour
	{
		public Button button							{ get; private set; }

		public void Init(Data.JSON.Pump pump, string categoryName)
		{
			button										= GameInstance.SetupScrollpaneButton(transform, "OnBtnItemClicked", null, true, Button.Type.Tint, pump.name);
			button.upArgument							= pump.partNumber;

			// The sprite path is the category name plus the pump's texture name, so a missing file
			// leaves the image without a sprite.
			Sprite productSprite						= Resources.Load<Sprite>("TALLELOR/Scenes/Category/" + categoryName + "/" + pump.texture);

			transform.Find("ImgProduct")				.GetComponent<UnityEngine.UI.Image>().sprite = productSprite;

			TMPro.TextMeshProUGUI name					= transform.Find("TxtPartName")				.GetComponent<TMPro.TextMeshProUGUI>();
			TMPro.TextMeshProUGUI description			= transform.Find("TxtPartDescription")		.GetComponent<TMPro.TextMeshProUGUI>();

			// The placeholder name's height is measured before the real text is set. The
			// description then moves down by half the growth. For example, 60 growing to 180 moves
			// it down 60.
			name.ForceMeshUpdate();
			float sizeY									= name.textBounds.size.y;

			name.text									= pump.name;
			name.ForceMeshUpdate();
			description.text							= pump.description;
			description.transform.localPosition			+= new Vector3(0.0f, -((name.textBounds.size.y - sizeY) * 0.5f), 0.0f);
			description.ForceMeshUpdate();
		}

		public float GetHeight()
        {
			return (transform as RectTransform).sizeDelta.y;
		}
	}
}
