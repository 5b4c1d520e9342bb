/*
 * Shows a face image and fades it in. SetFace turns a name into its "_FACE" variant, looks up its
 * path, loads the texture as a sprite and sizes the image to it. It then either shows the image at
 * once or records a start time. Update raises alpha linearly over 700 ms, and a StartTime of 0
 * means no fade is running. DelFace hides the image and stops any fade.
 */
using UnityEngine;
using UnityEngine.UI;
using PeltaNia;

public class FaceImage : MonoBehaviour {
	[SerializeField]  Image Face;

	private float StartTime;
	private float ImageAlpha;

	//テクスチャをスクリプト保持に変更
	private Texture2D texture;
	private Sprite sprite;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		//時間起動ではない場合は終了
		if(StartTime == 0){
			return;
		}
		float pastTime = Time.time - StartTime;   //経過時間
		pastTime *= 1000;   //秒数をミリ秒に変換
		//経過ミリ秒が、表示までのミリ秒を超える場合は、表示完了とする
		if(pastTime > 700){
			// Clamping to 700 gives an alpha of exactly 1 on the final frame, and zeroing
			// StartTime stops the following frames.
			pastTime = 700;
			StartTime = 0;
		}
		// For example, 350 ms elapsed gives an alpha of 0.5.
		float alpha = pastTime / 700;   //経過時間÷表示までのミリ秒
		Face.color = new Color(1,1,1,alpha);   //イメージ部分の変更
	}
	
	/// <summary>
	/// 顔画像の読込み
	/// </summary>
	/// <param name="name">Name.</param>
	public void SetFace(string name){
		// Each of these suffixes becomes _FACE, so X_UP turns into X_FACE, and a name with none of
		// them passes through unchanged.
		name = name.Replace("_DEF", "_FACE");
		name = name.Replace("_UP", "_FACE");
		name = name.Replace("_LONG", "_FACE");
		name = name.Replace("_GK", "_FACE");  //DIR対応
		string path = DirectoryInfo.GetSEInfo(name).SubPath;  //DIR対応
		if(path != null){
			//スキップ中は最初からフェードする必要がないため、すぐに表示する
			if(EngineControler.IsSkip() || !Preference.IsDisplayEffect){
				Face.color = new Color(1,1,1,1);
				StartTime = 0;
			}else{
				Face.color = new Color(1,1,1,0);
				StartTime = Time.time > 0 ? Time.time : float.Epsilon;   //現在時刻の保持(0は停止中の印なので避ける)
			}
			//ローカル変数から、クラス変数に変更
			texture = Resources.Load<Texture2D>(path);   //画像の取得
			sprite = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),Vector2.zero);   //画像をスプライトとして保持
			Face.sprite = sprite;   //スプライトを顔画像として設定
			// The image is set to the texture's size in pixels.
			Face.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(Face.sprite.texture.width,Face.sprite.texture.height);
			
			ImagePath = name;
		}
	}

	/// <summary>
	/// 顔画像の削除
	/// </summary>
	public void DelFace(){
		// An alpha of 0 hides the image but keeps its sprite.
		Face.color = new Color(1,1,1,0);
		StartTime = 0;
	}
	
	private string ImagePath = "";
}
