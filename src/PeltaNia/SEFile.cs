/*
 * Record of one resource file, with FileType naming its kind of content.
 */
namespace PeltaNia
{
    /// <summary>
    /// Resources以下のファイルの情報 SubPathはResources.Loadに渡す拡張子なしのパス
    /// </summary>
    public class SEFile
    {
        public string Name { get; set; }
        public string SubPath { get; set; }
        public FileType Type { get; set; }
    }

    public enum FileType
    {
        TEXT,
        IMAGE_SET,
        IMAGE,
        AUDIO,
        FONT,
        MOVIE,
        PREFAB,
        L2D_MOC,
        L2D_MTN,
        ILLEGAL
    }
}
