/*
 * Option enums for KAG tags; each of the two talk enums holds only the member none.
 */
namespace PeltaNia
{
    //立ち絵タップの際に拡大するかどうか
    public enum TalkFocusType
    {
        none
    }

    //立ち絵タップの際にアニメを仕掛けるかどうか
    public enum TalkAnimType
    {
        none
    }

    //オーディオの種類
    public enum AudioType
    {
        NORMAL,
        BGM,
        SE,
        VOICE
    }
}
