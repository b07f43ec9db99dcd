// What ShareManager is asked to share.
public enum ShareType
{
}
