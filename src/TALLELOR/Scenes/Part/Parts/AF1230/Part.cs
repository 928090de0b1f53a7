/*
 * Sets up this part model on wake, after the base setup: its function clip name is set, and an
 * ExplosionPart on the model's Explosion child receives the QuickClips of its Top and Bottom
 * children, each forced awake and registered under its own clip name. PostAwake runs last.
 */
using UnityEngine;
using SimpleJSON;
using Lorvora.Animation;


namespace TALLELOR.Scenes.Part.Parts.AF1230
{
public class Part : TALLELOR.Scenes.Part.Part
{
	private string strExplode = "Explode";
	private string strFunc = "Pump_On_Newer";

	protected override void Awake()
	{
		base.Awake();

		this.strFunction = this.strFunc;

		Transform transModel = this.transform.Find("Rotator/Model");

		// Explosion
		this.explosionPart = transModel.Find("Explosion").gameObject.AddComponent<ExplosionPart>();
		//- Top
		QuickClips quickClipsTop = this.explosionPart.transform.Find("Top").GetComponent<QuickClips>();
		quickClipsTop.ForceAwake();
		this.explosionPart.AddQuickClips(quickClipsTop, "AF1260_Top_Explode_CopiedNew");
		//- Bottom
		QuickClips quickClipsBottom = this.explosionPart.transform.Find("Bottom").GetComponent<QuickClips>();
		quickClipsBottom.ForceAwake();
		this.explosionPart.AddQuickClips(quickClipsBottom, "BotExplode");

		// When the asset is absent, partData is left untouched.
		TextAsset textStreamingJson = UnityEngine.Resources.Load<TextAsset>("TALLELOR/Scenes/Part/Parts/AF1230/PartData");
		if(textStreamingJson != null)
		{
			this.partData = JSON.Parse(textStreamingJson.text);
		}

		PostAwake();
	}

}

}
