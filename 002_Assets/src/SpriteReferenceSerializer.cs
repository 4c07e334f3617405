/*
 * When BindeSprite is called, an '@'-separated ExpectSpriteName is split into an atlas path and a
 * sprite name, and the sprite from SpriteManager.GetSprite is set on the Image of the same
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteReferenceSerializer : MonoBehaviour
{
    #region PublicFields
    public string ExpectSpriteName;
    #endregion

    #region PrivateFields
    private Image           mImage;
    #endregion

    #region PublicMethods
    public void BindeSprite()
    {
        //バインド対象名が未指定の場合それ以上操作しない
        if( ExpectSpriteName == string.Empty ) {
            // Destroy(this) removes only this component, not the GameObject, at the end of the
            // frame.
            Destroy( this );
            return;
        }

        //アタッチ先のコンポーネントがイメージ以外の場合それ以上操作しない
        mImage = GetComponent<Image>();
        if( mImage == null ) {
            Destroy( this );
            return;
        }

        // Example: "Sprites/ui/icons@atlasA@star" gives segments "Sprites/ui/icons", "atlasA" and
        // "star"; the steps below trim the first to "ui/", append "atlasA" to make "ui/atlasA",
        // and take "star" as the sprite name.
        string[] texture_info_list = ExpectSpriteName.Split( '@' );
        string atlas_name = texture_info_list[ 0 ];

        if( texture_info_list[ 0 ].Contains( "sprites/" ) || texture_info_list[ 0 ].Contains( "Sprites/" )  )
        {
            // Drops everything up to and including the first '/'.
            atlas_name = atlas_name.Remove( 0, texture_info_list[ 0 ].IndexOf( "/" ) + 1 );
        }
        if( atlas_name.Contains( "/" ) )
        {
            // Keeps the folder part up to the last '/', discarding the final name; with no '/'
            // nothing of the first segment remains.
            atlas_name = atlas_name.Remove( atlas_name.LastIndexOf( "/" ) + 1 );
        }
        else
        {
            atlas_name = string.Empty;
        }

        atlas_name += texture_info_list[ 1 ];
        // With only two segments, the second serves as both atlas suffix and sprite name.
        string sprite_name = texture_info_list[ texture_info_list.Length - 1 ];

        mImage.sprite = SpriteManager.GetSprite( SpriteManager.Atlas.None, sprite_name, atlas_name );
    }
    #endregion
}
