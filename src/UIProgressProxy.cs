/*
 * Shows progress either as one image's fill amount or as a row of child images colored on or off,
 * with the mode chosen by the type field that Awake reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressProxy : MonoBehaviour
{

	public ProgressType type;

	private Image imgFill;

	private List<Image> pointList = new List<Image>();


	void Awake()
	{
		switch ( type )
		{
			case ProgressType.Normal:
				imgFill = Util.GetChildControl<Image>( gameObject, "imgFill" );
				break;

			case ProgressType.Point:
				foreach ( var image in GetComponentsInChildren<Image>() )
				{
					pointList.Add( image );
				}
				break;
		}
	}

	public void SetProgress( float progress )
	{
		switch ( type )
		{
			case ProgressType.Normal:
		        if ( imgFill != null )
		        {
			        imgFill.fillAmount = progress;
				}
				break;

			case ProgressType.Point:
				// Turns progress into a count of lit points. For example, 0.5 with 5 points gives
				// RoundToInt(2.5) = 2, since Unity rounds halves to even, so points 0 and 1 turn
				// green.
				var current = Mathf.RoundToInt( progress * pointList.Count );
				if ( pointList.Count > 0 )
				{
					for ( var i = 0; i < pointList.Count; i++ )
					{
						pointList[i].color = ToolMgr.HtmlToColor( current >= i + 1 ? "41FF7B" : "C0C0C0" );
					}
				}
				break;
		}
	}
}
