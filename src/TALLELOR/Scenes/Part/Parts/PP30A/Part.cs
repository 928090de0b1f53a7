/*
 * Sets up this part model on wake, after the base setup: Flow becomes the function clip, an
 * ExplosionPart is attached to the model's Explosion child, that object's QuickClips is forced
 * awake and registered under Explode, and PartData JSON is parsed from Resources when the asset
 * exists. PostAwake runs last.
 */
using UnityEngine;
using SimpleJSON;
using Lorvora.Animation;

namespace TALLELOR.Scenes.Part.Parts.PP30A
{
public class Part : TALLELOR.Scenes.Part.Part
{
	private string strExplode = "Explode";
	private string strFlow = "Flow";

	protected override void Awake()
	{
		base.Awake();

		this.strFunction = this.strFlow;

		Transform transModel = this.transform.Find("Rotator/Model");

		// Explosion
		this.explosionPart = transModel.Find("Explosion").gameObject.AddComponent<ExplosionPart>();
		QuickClips quickClips = transModel.Find("Explosion").GetComponent<QuickClips>();
		quickClips.ForceAwake();
		this.explosionPart.AddQuickClips(quickClips, strExplode);

		TextAsset textStreamingJson = UnityEngine.Resources.Load<TextAsset>("TALLELOR/Scenes/Part/Parts/PP30A/PartData");
		if(textStreamingJson != null)
		{
			this.partData = JSON.Parse(textStreamingJson.text);
		}

		PostAwake();
	}

}

}
