/// <summary>
/// States of the update process, ending in completion (4) or failure (5).
/// </summary>
public enum eUpdateStatus
{
    检查更新 = 0,
    获取版本差异 = 1,
    下载新文件 = 2,
    下载文件结束 = 3,
    更新完成 = 4,
    更新失败 = 5,
}
