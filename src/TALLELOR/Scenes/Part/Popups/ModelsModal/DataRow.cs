/*
 * Fills up to four text cells from one comma-separated string and grows the row's RectTransform by
 * the largest gain in rendered text height among those cells. GetHeight then returns the resulting
 * height, so a caller can stack rows.
 */
using TMPro;
using UnityEngine;

namespace TALLELOR.Scenes.Part.Popups.ModelsModal
{
  public class DataRow : MonoBehaviour
  {
    private TextMeshProUGUI txtData1;
    private TextMeshProUGUI txtData2;
    private TextMeshProUGUI txtData3;
    private TextMeshProUGUI txtData4;

    private void Awake()
    {
      this.txtData1 = this.transform.Find( "TxtData.1" ).GetComponent<TextMeshProUGUI>();
      this.txtData2 = this.transform.Find( "TxtData.2" ).GetComponent<TextMeshProUGUI>();
      this.txtData3 = this.transform.Find( "TxtData.3" ).GetComponent<TextMeshProUGUI>();
      this.txtData4 = this.transform.Find( "TxtData.4" ).GetComponent<TextMeshProUGUI>();
    }

    public void Init( string data )
    {
      string[] datas = data.Split( ',' );
      float heightDelta = 0;
      // Fields past the fourth are ignored. For example, "a,b,c,d,e" fills four cells. The height
      // delta starts at 0, so cells that shrink never make the row shorter.
      for( int i = 0; i < datas.Length && i < 4; ++i )
      {
        TextMeshProUGUI txt = this.transform.Find( "TxtData." + ( i + 1 ).ToString() ).GetComponent<TextMeshProUGUI>();
        heightDelta = Mathf.Max( heightDelta, this.SetTextAndGetHeightDelta( txt, datas[ i ] ) );
      }

      if( heightDelta > 0 )
        ( this.transform as RectTransform ).sizeDelta += new Vector2( 0, heightDelta );
    }

    private float SetTextAndGetHeightDelta( TextMeshProUGUI txtTMPro, string text )
    {
      // The mesh is refreshed before the old bounds are read, so the "before" height matches the
      // text that is currently shown. The result is new minus old, which is positive when the text
      // got taller.
      txtTMPro.ForceMeshUpdate();
      float originalDelta = txtTMPro.textBounds.size.y;
      txtTMPro.text = text;
      txtTMPro.ForceMeshUpdate();
      return txtTMPro.textBounds.size.y - originalDelta;
    }

    public float GetHeight()
    {
      return ( this.transform as RectTransform ).sizeDelta.y;
    }
  }
}
