/// <summary>
/// 网络战斗Command序列化自定义类型
/// </summary>
public class PhotonSerializer_ActiveSkillCommand
{
}
