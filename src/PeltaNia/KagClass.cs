/*
 * Plain data holders for a script-driven scene: character and part definitions, a save slot, and
 * audio channel and fade state. KagCharactorsInfo and KagCharaControler each keep a name-keyed
 * dictionary of characters. Each character in turn keeps face and part dictionaries, so the data
 * forms a tree from controller to character to part. Where a class has a constructor, it creates
 * these dictionaries up front so callers can add entries straight away. AudioInfo maps integer
 * channel numbers to AudioChannel objects, each of which may carry an AudioFade whose clock starts
 * when the fade is constructed.
 */
using System.Collections.Generic;
using UnityEngine;
namespace PeltaNia
{
    /// <summary>
    /// キャラクター全般の情報
    /// </summary>
    public class KagCharactorsInfo
    {
        //立ち絵の位置が違う場合trueとする
        public bool pos_mode { get; set; }
        //キャラクター表示の時に発行されたメッセージ
        public string ptext { get; set; }
        //キャラクター表示の時のメッセージの名前
        public string ptext_name { get; set; }
        //キャラクター表示の時に発行したメッセージの表情
        public string ptext_face { get; set; }
        //立ち絵を記憶しているかどうか
        public bool memory { get; set; }//kirinuki
        //立ち絵を遷移状の表示をするかどうか
        public bool anim { get; set; }//kiriwake
        //明度変更
        public int brightness_value { get; set; }//kiriwake
        public int blur_value { get; set; }//kiriwake
        //立ち絵遷移の所要時間
        public int pos_change_time { get; set; } = 600;
        //立ち絵タップの際に拡大するかどうか
        public TalkFocusType talk_focus { get; set; } = TalkFocusType.none;
        //立ち絵タップの際にアニメを仕掛けるかどうか
        public TalkAnimType talk_anim { get; set; } = TalkAnimType.none;
        //キャラクター達
        public Dictionary<string, KagCharaInfo> Charactors { get; set; }
        /// <summary>
        /// Starts with an empty character dictionary, so adds and lookups by name work without a
        /// null check. The scalar settings keep their initializers, for example pos_change_time 600
        /// and both talk settings none.
        /// </summary>
        public KagCharactorsInfo()
        {
            this.Charactors = new Dictionary<string, KagCharaInfo>();
        }
    }
    /// <summary>
    /// Per-character definition; compared with KagCharactor it also carries header, wear, size and
    /// pose strings used for part images.
    /// </summary>
    public class KagCharaInfo
    {
        public string name { get; set; }//名前（アイコン判定、各イベントの対象（[hide name="akane"]等）の際に使う
        public string storage { get; set; }//表示するベースの画像があるアセットフォルダ/繰り返しのファイル名digitのようにする
        public int width { get; set; }//画像の横幅
        public int height { get; set; }//画像の高さ
        public bool refrect { get; set; }//画像方向
        /// <summary>
        /// Color32 is a struct, so a color that is never set has all four channels zero, which is
        /// transparent black.
        /// </summary>
        public Color32 color { get; set; }//初期表示色
        public Color32 readed { get; set; }//すでに読んだ時の表示色
        public string jname { get; set; }//[chara_ptext]で利用※キャラクター別の名前表示文言に使うことが想定されている
        public string header { get; set; }//パーツ画像の名前の頭文字
        public string wear { get; set; } = "";//パーツ画像に対するパス
        public string size { get; set; } = "";//パーツ画像のディレクトリ名
        public string pose { get; set; } = "";//パーツ画像ファイル名の番号
        //キャラクターの表情の情報(立ち絵の変更実施のパーツ名と変更後の表情を保持する）
        public Dictionary<string, string> faces { get; set; }
        //キャラクターのパーツの情報(表示パーツのzindex,パーツのstorage(body,guard)ごとに番号の変更を行うもの(表情変更やブレスをする場合のアニメ切り替えの対象）
        public Dictionary<string, KagCharatorPartsInfo> parts { get; set; }
        /// <summary>
        /// The wear, size and pose assignments repeat their initializers, so all three are empty
        /// strings rather than null after construction, and faces and parts start empty.
        /// </summary>
        public KagCharaInfo()
        {
            this.faces = new Dictionary<string, string>();
            this.parts = new Dictionary<string, KagCharatorPartsInfo>();
            this.wear = "";
            this.size = "";
            this.pose = "";
        }
    }
    public class KagCharatorPartsInfo
    {
        public int zindex { get; set; }//Zindex
        public string storage { get; set; }//パーツのストレージ（デフォルトの表示の時は背景色）
        /// <summary>
        /// This class has no constructor, so id is null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<string, string> id { get; set; }//パーツのIDとパーツの画像
    }
    /// <summary>
    /// Holds four string fields, not properties, and each one is null until it is assigned.
    /// </summary>
    public class SaveSlot
    {
        public string ScriptControler;//kagパーサークラスのデータを表示履歴や表示待ちを取り払って登録する
        public string DisplayControler;//表示コントロールクラスの各情報を登録する
                                       //あらすじ表示用
        public string Thumnail;//サムネイル画像（URL）
        public string LastMessage;//最後に読んだメッセージ
    }
    /// <summary>
    /// オーディオのフェード情報
    /// </summary>
    public class AudioFade
    {
        public int StartVolume { get; set; }
        public int EndVolume { get; set; }
        /// <summary>
        /// Start and end volumes are ints, unlike the float Volume on AudioChannel.
        /// </summary>
        public float During { get; set; }
        public float StartTime { get; set; }
        public bool IsDestroy { get; set; }
        /// <summary>
        /// StartTime is stamped with Time.time, the seconds since the game started, at the moment
        /// of construction. The fade clock therefore runs from when this object is made, not from
        /// when it is attached to a channel. IsDestroy is left false.
        /// </summary>
        public AudioFade(int start, int end, float during)
        {
            this.StartVolume = start;
            this.EndVolume = end;
            this.During = during;
            this.StartTime = Time.time;
        }
    }
    ///<summary>
    ///オーディオ情報
    ///</summary>
    public class AudioInfo
    {
        ///<summary>オーディオチャンネル（2chまで）</summary>
        public Dictionary<int, AudioChannel> Channel { get; set; }
        /// <summary>
        /// Starts with no channels, and keys are int channel numbers.
        /// </summary>
        public AudioInfo()
        {
            this.Channel = new Dictionary<int, AudioChannel>();
        }
    }
    public class AudioChannel
    {
        ///<summary>ボリューム（0-2f）</summary>
        public float Volume { get; set; } = 1f;
        ///<summary>WAV情報</summary>
        public SEFile Storage { get; set; }
        ///<summary>BGM or SE or VOICE</summary>
        public AudioType AudioType { get; set; } = AudioType.NORMAL;
        ///<summary>ループ再生を行うかどうか</summary>
        public bool Loop { get; set; }
        ///<summary>ループ再生の際のヘッド位置</summary>
        public float LoopHeader { get; set; }
        ///<summary>フェードアウトが有効の場合フェードインの情報</summary>
        public AudioFade AudioFade { get; set; }
        ///<summary>再生待ちフラグ</summary>
        public bool WaitPlayFlag { get; set; } = false;
        ///<summary>フェード待ちフラグ</summary>
        public bool WaitFadeFlag { get; set; } = false;
        /// <summary>
        /// The volume argument replaces the 1f initializer. With the default arguments, the type is
        /// NORMAL and no fade is attached. LoopHeader stays 0, and both wait flags stay false.
        /// </summary>
        public AudioChannel(SEFile storage, float volume, bool loop, AudioType audiotype = AudioType.NORMAL, AudioFade fade = null)
        {
            this.Storage = storage;
            this.Volume = volume;
            this.Loop = loop;
            this.AudioType = audiotype;
            this.AudioFade = fade;
        }
    }
    public class KagControler
    {
        //キャラクター表示関係の情報　
        public KagCharaControler KagCharaControler { get; set; }
        /// <summary>
        /// Creates the character controller eagerly, so KagCharaControler is non-null as soon as
        /// this object exists.
        /// </summary>
        public KagControler()
        {
            KagCharaControler = new KagCharaControler();
        }
    }
    public class KagCharaControler
    {
        //立ち絵の位置が違う場合trueとする
        public bool pos_mode { get; set; }
        //キャラクター表示の時に発行されたメッセージ
        public string ptext { get; set; }
        //キャラクター表示の時のメッセージの名前
        public string ptext_name { get; set; }
        //キャラクター表示の時に発行したメッセージの表情
        public string ptext_face { get; set; }
        //立ち絵を記憶しているかどうか
        public bool memory { get; set; }//kirinuki
        //立ち絵を遷移状の表示をするかどうか
        public bool anim { get; set; }//kiriwake
        //明度変更    
        public int brightness_value { get; set; }//kiriwake
        //ブラー
        public int blur_value { get; set; }//kiriwake
        //立ち絵遷移の所要時間
        public int pos_change_time { get; set; } = 600;
        //立ち絵タップの際に拡大するかどうか
        public TalkFocusType talk_focus { get; set; } = TalkFocusType.none;
        //立ち絵タップの際にアニメを仕掛けるかどうか
        public TalkAnimType talk_anim { get; set; } = TalkAnimType.none;
        //キャラクター達
        public Dictionary<string, KagCharactor> Charactors { get; set; }
        /// <summary>
        /// Starts with an empty character dictionary, so characters can be added by name at once.
        /// </summary>
        public KagCharaControler()
        {
            this.Charactors = new Dictionary<string, KagCharactor>();
        }
    }
    /// <summary>
    /// Same character fields as KagCharaInfo, without header, wear, size and pose.
    /// </summary>
    public class KagCharactor
    {
        //キャラクター設定
        public string name { get; set; }//名前（アイコン判定、各イベントの対象（[hide name="akane"]等）の際に使う
        public string storage { get; set; }//表示するベースの画像があるアセットフォルダ/繰り返しのファイル名digitのようにする
        public int width { get; set; }//画像の横幅
        public int height { get; set; }//画像の高さ
        public bool refrect { get; set; }//画像方向
        public Color32 color { get; set; }//初期表示色
        public Color32 readed { get; set; }//すでに読んだ時の表示色
        public string jname { get; set; }//[chara_ptext]で利用※キャラクター別の名前表示文言に使うことが想定されている
                                         //キャラクターの表情の情報(立ち絵の変更実施のパーツ名と変更後の表情を保持する）
        public Dictionary<string, string> faces { get; set; }
        //キャラクターのパーツの情報(表示パーツのzindex,パーツのstorage(body,guard)ごとに番号の変更を行うもの(表情変更やブレスをする場合のアニメ切り替えの対象）
        public Dictionary<string, KagCharatorParts> parts { get; set; }
        /// <summary>
        /// faces and parts start empty and non-null, so parts and expressions can be registered
        /// without further setup.
        /// </summary>
        public KagCharactor()
        {
            this.faces = new Dictionary<string, string>();
            this.parts = new Dictionary<string, KagCharatorParts>();
        }
    }
    public class KagCharatorParts
    {
        public int zindex { get; set; }//Zindex
        public string storage { get; set; }//パーツのストレージ（デフォルトの表示の時は背景色）
        /// <summary>
        /// As in KagCharatorPartsInfo, id is not created here and stays null until a caller assigns
        /// it.
        /// </summary>
        public Dictionary<string, string> id { get; set; }//パーツのIDとパーツの画像
    }
}
