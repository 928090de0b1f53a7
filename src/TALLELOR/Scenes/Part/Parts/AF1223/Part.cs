/*
 * Sets up this part model on wake, after the base setup: its function clip name is set, and an
 * ExplosionPart on the model's Explosion child receives two QuickClips sets, one from the top
 * child and one from the bottom child, each forced awake and registered under its own clip name.
 * PostAwake runs last.
 */
using UnityEngine;
using SimpleJSON;
using Lorvora.Animation;

namespace TALLELOR.Scenes.Part.Parts.AF1223
{
public class Part : TALLELOR.Scenes.Part.Part
{
	private string strExplode = "Explode";
	private string strFunc = "AF1223_Function_New";

	protected override void Awake()
	{
		base.Awake();

		this.strFunction = this.strFunc;

		Transform transModel = this.transform.Find("Rotator/Model");

		// Explosion
		this.explosionPart = transModel.Find("Explosion").gameObject.AddComponent<ExplosionPart>();
		//- Top
		QuickClips quickClipsTop = this.explosionPart.transform.Find("AF1260_top").GetComponent<QuickClips>();
		quickClipsTop.ForceAwake();
		this.explosionPart.AddQuickClips(quickClipsTop, "AF1260_Top_Explode_1223_NEWWORKING");
		//- Bottom
		QuickClips quickClipsBottom = this.explosionPart.transform.Find("AFF1223F11FF36_bottom").GetComponent<QuickClips>();
		quickClipsBottom.ForceAwake();
		this.explosionPart.AddQuickClips(quickClipsBottom, "AF1223_Bottom_Explode_Redux");

		// When the asset is absent, partData is left untouched.
		TextAsset textStreamingJson = UnityEngine.Resources.Load<TextAsset>("TALLELOR/Scenes/Part/Parts/AF1223/PartData");
		if(textStreamingJson != null)
		{
			this.partData = JSON.Parse(textStreamingJson.text);
		}

		PostAwake();
	}

}

}
