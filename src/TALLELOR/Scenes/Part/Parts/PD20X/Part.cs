/*
 * Sets up this part model on wake, after the base setup: Run becomes the function clip, an
 * ExplosionPart is attached to the Explosion child, the QuickClips on that same object is forced
 * awake and registered under Explode, and PartData JSON is parsed when present, before PostAwake.
 */
using UnityEngine;
using SimpleJSON;
using Lorvora.Animation;

namespace TALLELOR.Scenes.Part.Parts.PD20X
{
public class Part : TALLELOR.Scenes.Part.Part
{
	private string strExplode = "Explode";
	private string strFunc = "Run";

	protected override void Awake()
	{
		base.Awake();

		this.strFunction = this.strFunc;

		Transform transModel = this.transform.Find("Rotator/Model");

		// Explosion
		this.explosionPart = transModel.Find("Explosion").gameObject.AddComponent<ExplosionPart>();
		QuickClips quickClips = this.explosionPart.GetComponent<QuickClips>();
		quickClips.ForceAwake();
		this.explosionPart.AddQuickClips(quickClips, strExplode);

		TextAsset textStreamingJson = UnityEngine.Resources.Load<TextAsset>("TALLELOR/Scenes/Part/Parts/PD20X/PartData");
		if(textStreamingJson != null)
		{
			this.partData = JSON.Parse(textStreamingJson.text);
		}

		PostAwake();
	}

}

}
