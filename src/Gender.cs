/// <summary>
/// 性别
/// </summary>
public enum Gender { UNKNOW = 0, MALE = 1, FEMALE = 2, }
