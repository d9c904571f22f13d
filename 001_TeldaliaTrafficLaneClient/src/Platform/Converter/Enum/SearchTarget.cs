namespace Teldalia.TrafficLane.Client.Platform.Converter.Enum
{
    /// <summary>
    /// 画像フォルダから読み込んだ画像の区分です（診断する検索画像か、テンプレート画像か）。
    /// </summary>
    public enum SearchTarget
    {
        SearchImage,
        TemplateImage,
    }
}
