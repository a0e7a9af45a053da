// Stand-in for CoolTool (YouTube and cross-promotion switches): both off.
public class CoolTool : PersistentSingleton<CoolTool>
{
    public bool youtube = false;
    public bool crosspromo = false;
}
