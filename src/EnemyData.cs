/// <summary>
/// 敵人資訊
/// </summary>
public class EnemyData
{
    /// <summary>
    /// 編號
    /// </summary>
    public int Id { get; set; }
    
    /// <summary>
    /// 名稱
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 預置物名稱
    /// </summary>
    public string PrefabName { get; set; }

    /// <summary>
    /// Spine Skin名稱
    /// </summary>
    public string SkinName { get; set; }
}
