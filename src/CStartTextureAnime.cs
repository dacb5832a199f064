/*
 * Pulses the alpha of the UITexture on the same GameObject between 0.2 and 1.0, moving it by 0.01
 * on each OnGUI call, which Unity can make more than once per frame. AnimeReset sets the alpha to
 * 1.0 without changing the pulse direction.
 */
using UnityEngine;

public class CStartTextureAnime : MonoBehaviour
{
	// アニメモード
	private enum eANIME_MODE
	{
		ANIME_IN,
		ANIME_OUT,
		ANIME_NO,
	}
	private const float ANIME_SPEED = 0.01f;
	private const float ANIME_PARAM_MIN = 0.2f;
	private const float ANIME_PARAM_MAX = 1.0f;
	
   private eANIME_MODE  m_ModeSequence;

   void Start() 
   {
      // Starts by fading in; ANIME_NO is never set here, so the pulse does not stop.
      m_ModeSequence = eANIME_MODE.ANIME_IN;
   }

   void Update() 
   {
   }
   
   void OnGUI()
   {
      AnimeUpdate();
   }

   public void AnimeReset()
   {
      UITexture UiTex = this.gameObject.GetComponent<UITexture>();
     
      if( UiTex != null )
      {
         // The material is read before the colour is changed and written back after it.
         Material TempMaterial = UiTex.material;
         Color MatColor = UiTex.color;

         // タイトル画面入力キャンセル
         MatColor.a = ANIME_PARAM_MAX;
         UiTex.color = MatColor;
         UiTex.material = TempMaterial;
      }
   }
   
   private void AnimeUpdate()
   {
     UITexture UiTex = this.gameObject.GetComponent<UITexture>();
      
      if( UiTex != null )
      {
         Material TempMaterial = UiTex.material;
         Color MatColor = UiTex.color;

         switch( m_ModeSequence )
         {
            case eANIME_MODE.ANIME_IN:
               // From 0.2 it takes about 80 calls to pass 1.0; the alpha is then held at 1.0 and
               // the pulse turns to fading out.
               MatColor.a += ANIME_SPEED;
               if( MatColor.a > ANIME_PARAM_MAX )
               {
                  MatColor.a = ANIME_PARAM_MAX;
                  m_ModeSequence = eANIME_MODE.ANIME_OUT;
               }
               break;
               
            case eANIME_MODE.ANIME_OUT:
               MatColor.a -= ANIME_SPEED;
               // Below 0.2 the alpha is held at 0.2 and the pulse turns to fading in, so the
               // texture never fully disappears.
               if( MatColor.a < ANIME_PARAM_MIN )
               {
                  MatColor.a = ANIME_PARAM_MIN;
                  m_ModeSequence = eANIME_MODE.ANIME_IN;
               }
               break;
            
            case eANIME_MODE.ANIME_NO:
            default:
               break;
         }
         
         UiTex.color = MatColor;
         UiTex.material = TempMaterial;
      }
   }
}
