/*
 * Drives this part model through a two-post animation handler under Rotator/AnimHandler rather
 * than an explosion part. Info and idle views play the open action, the flow view plays the down
 * action, and each records its state before calling StateChangedInt.
 */
using UnityEngine;

using SimpleJSON;


namespace TALLELOR.Scenes.Part.Parts.TP0623S5
{
public class Part : TALLELOR.Scenes.Part.Part
{
	private string strExplode = "Explode";
	private string strFlow = "Flow";

	//Two post animation
	private TwoPostAnimHandler tallelorOldAnimationHandler;

	protected override void Awake()
	{
		base.Awake();

		this.strFunction = this.strFlow;

		Transform transModel = this.transform.Find("Rotator/Model");

		TextAsset textStreamingJson = UnityEngine.Resources.Load<TextAsset>("TALLELOR/Scenes/Part/Parts/TP0623S5/PartData");
		if(textStreamingJson != null)
		{
			this.partData = JSON.Parse(textStreamingJson.text);
		}

		//Get the two post animation script
		tallelorOldAnimationHandler = this.transform.Find("Rotator/AnimHandler").GetComponent<TwoPostAnimHandler>();

		PostAwake();
	}

	public override void SetInfoView()
	{
		tallelorOldAnimationHandler.ClickedOpen();
		this.state = STATE_INFO;
		this.StateChangedInt();
	}

	public override void SetIdleView()
	{
		tallelorOldAnimationHandler.ClickedOpen();
		this.state = STATE_IDLE;
		this.StateChangedInt();
	}

	public override void SetFlowView()
	{
		tallelorOldAnimationHandler.ClickedDown();
		this.state = STATE_FLOW;
		this.StateChangedInt();
	}

	/// <summary>
	/// Left empty, so the part view changes neither the animation nor the state.
	/// </summary>
	public override void SetPartView()
	{
	}

	//Update
	protected override void Update()
	{
		base.Update();

		//FLOW
		if
		(
			this.state == Part.STATE_FLOW &&
			!tallelorOldAnimationHandler.IsAnimatingGooLine
		)
		{
			// While the state stays in flow, the down action is started again whenever the
			// goo-line animation is not running, so it keeps repeating.
			tallelorOldAnimationHandler.ClickedDown();
		}
	}

}

}
