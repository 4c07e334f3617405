/*
 * Writes Unity console messages prefixed with a bracketed tag chosen per category; LogScene and
 * LogAssetBundles call Log with fixed tags.
 */
using UnityEngine;

public static class FormattedLog
{
	public enum Tag
	{
		ASSETBUNDLE = 0,
		NETWORK,
		SCENE,
	}
	#region PublicMehtods

	public static void LogScene( string iLog, params System.Object[] iObjects )
	{
		Log( Tag.SCENE, iLog, iObjects );
	}

	public static void LogAssetBundles( string iLog, params System.Object[] iObjects )
	{
		Log( Tag.ASSETBUNDLE, iLog, iObjects );
	}

	#endregion

	#region Privatemehtods

	public static void Log( Tag iTag, string iLog, params System.Object[] iObjects )
	{
		string tag = string.Empty;
		switch( iTag )
		{
			case Tag.SCENE:
				tag = "[Scene]";
				break;

			case Tag.NETWORK:
				tag = "[Network:c]";
				break;

			case Tag.ASSETBUNDLE:
				tag = "[Bundles:g]";
				break;

			default:
				break;
		}
		iLog = tag + iLog;
		
		// The tag is joined before formatting, so placeholders such as {0} in iLog are filled from
		// iObjects; a Tag value not listed in the switch leaves no prefix.
		Debug.LogFormat( iLog, iObjects );
	}

	#endregion
}
