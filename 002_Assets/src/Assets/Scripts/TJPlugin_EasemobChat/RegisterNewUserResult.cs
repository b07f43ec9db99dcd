// Result code of the chat plug-in's unauthorized user registration, sent by the native side as an integer (OblavelEMObject.OnRegisterNewUserCallBack).
namespace Oblavel
{
    public enum RegisterNewUserResult
    {
        RESULT_REGISTER_ERROR,
        RESULT_REGISTER_NO_NETWORK,
        RESULT_REGISTER_OK,
        RESULT_REGISTER_UNAUTHORIZED,
        RESULT_REGISTER_USER_ALREADY_EXIST
    }
}
