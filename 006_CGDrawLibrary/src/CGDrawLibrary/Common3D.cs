namespace CGDrawLibrary {
    /// <summary>
    /// スキャナー、文字クラスの共通データ
    /// </summary>
    public class Common3D {
    }
}
