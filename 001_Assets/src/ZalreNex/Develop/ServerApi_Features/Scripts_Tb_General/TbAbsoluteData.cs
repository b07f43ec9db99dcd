/*
 * Static constants and lookups used when talking to the server: result-code strings with their
 * ErrType mapping, the wire string for the payment type, and two default limits. Server results
 * must be turned into ErrType through GetTbServerError, because the enum's numeric values do not
 * match the code strings.
 */
using UnityEngine;

namespace Oblavel
{
    public static class TbAbsoluteData
    {
        #region errtype

        /// <summary>
        /// Result codes are compared as strings. "0" means success, the 1xxx codes cover database
        /// and system faults on the server, and the 2xxx codes cover problems with the request or
        /// the session.
        /// </summary>
        public static string ACCESS_SUCCEED
        {
            get { return "0"; }
        }
        public static string DATABASE_EXCEPTION
        {
            get { return "1001"; }
        }
        public static string SYS_EXCEPTION
        {
            get { return "1002"; }
        }
        public static string VERIFICATION_CODE_INCORRECT
        {
            get { return "2001"; }
        }
        public static string MSG_ID_INCORRECT
        {
            get { return "2002"; }
        }
        public static string PARAMS_INCORRECT
        {
            get { return "2003"; }
        }
        public static string REQUEST_NOT_AVAILABLE
        {
            get { return "2004"; }
        }
        public static string SESSION_ID_INCORRECT
        {
            get { return "2005"; }
        }
        public static string UNAUTHORIZED_ACCESS
        {
            get { return "2006"; }
        }
        public static string USER_HAS_LOGGED_OUT
        {
            get { return "2007"; }
        }

        /// <summary>
        /// Values follow declaration order, so DatabaseError is 1 and ParamsIncorrect is 5, not
        /// 1001 or 2003; casting a parsed server code to ErrType would give the wrong member.
        /// Ignored is 10, and the three RetJson members (11 to 13) describe JSON reply outcomes
        /// that have no server code.
        /// </summary>
        public enum ErrType
        {
            AccessSucceed = 0,

            DatabaseError,
            ServerSystemError,

            VerificationCodeIncorrect,
            MsgIdIncorrect,
            ParamsIncorrect,
            RequestNotAvailable,
            SessionIdIncorrect,
            UnauthorizedAccess,
            UserHasLoggedOut,
            Ignored,

            RetJsonParseException,   //Json解析异常
            RetJsonNullOrEmpty,      //返回的null字符串或者""
            RetJsonNextPageEmpty,    //下一页为空
            /// <summary>
            /// Every name from here to the end is an alias with value 0, so each one compares equal
            /// to AccessSucceed, and ToString on a 0 value may print any of these names.
            /// </summary>
            None = AccessSucceed, Success = AccessSucceed, Succeed = AccessSucceed, NoErr = AccessSucceed, A_OK = AccessSucceed, NoError = AccessSucceed,
            Good = AccessSucceed, UnknownError = AccessSucceed, AllRight = AccessSucceed, Err_None = AccessSucceed, ET_OK = AccessSucceed, noErr = AccessSucceed,
            err_null = AccessSucceed, Ok = AccessSucceed, OK = AccessSucceed, No_Err = AccessSucceed, E_Err_NoErr = AccessSucceed
        }

        /// <summary>
        /// Maps a server result code to ErrType by exact ordinal string comparison; for example,
        /// "2005" gives SessionIdIncorrect. Any other string, including null or a code with
        /// surrounding spaces, falls through to Ignored.
        /// </summary>
        public static ErrType GetTbServerError(string resultCode)
        {
            ErrType _retType = ErrType.Ignored;
            if (resultCode == ACCESS_SUCCEED)
            {
                _retType = ErrType.AccessSucceed;
            }
            else if (resultCode == DATABASE_EXCEPTION)
            {
                _retType = ErrType.DatabaseError;
            }
            else if (resultCode == SYS_EXCEPTION)
            {
                _retType = ErrType.ServerSystemError;
            }
            else if (resultCode == VERIFICATION_CODE_INCORRECT)
            {
                _retType = ErrType.VerificationCodeIncorrect;
            }
            else if (resultCode == MSG_ID_INCORRECT)
            {
                _retType = ErrType.MsgIdIncorrect;
            }
            else if (resultCode == PARAMS_INCORRECT)
            {
                _retType = ErrType.ParamsIncorrect;
            }
            else if (resultCode == REQUEST_NOT_AVAILABLE)
            {
                _retType = ErrType.RequestNotAvailable;
            }
            else if (resultCode == SESSION_ID_INCORRECT)
            {
                _retType = ErrType.SessionIdIncorrect;
            }
            else if (resultCode == UNAUTHORIZED_ACCESS)
            {
                _retType = ErrType.UnauthorizedAccess;
            }
            else if (resultCode == USER_HAS_LOGGED_OUT)
            {
                _retType = ErrType.UserHasLoggedOut;
            }

            return _retType;
        }

        #endregion


        #region pay

        /// <summary>
        /// Wire value sent for the AliPay payment type.
        /// </summary>
        private const string Str_AliPay = "ALIPAY";

        public enum PayType
        {
            AliPay = 0,
        }

        /// <summary>
        /// Returns "ALIPAY" for PayType.AliPay. Any other value, which can only come from casting
        /// an int to PayType, gives an empty string.
        /// </summary>
        public static string GetPayTypeString(PayType type)
        {
            string result = string.Empty;
            switch (type)
            {
                case PayType.AliPay:
                    result = Str_AliPay;
                    break;
                default:
                    result = string.Empty;
                    break;

            }
            return result;
        }

        #endregion

        #region other configuration
        /// <summary>
        /// Default limit of 8 async product loads; callers read it through the property below and
        /// cannot change it.
        /// </summary>
        private const int _defaultMaxNumberOfAsyncProductLoads = 8;
        public static int DefaultMaxNumberOfAsyncProductLoads
        {
            get
            {
                return _defaultMaxNumberOfAsyncProductLoads;
            }
        }

        /// <summary>
        /// Default page size of 10 elements, also exposed read-only through its property.
        /// </summary>
        private const int _defaultMaxNumberOfElementsReturnInAPage = 10;
        public static int DefaultMaxNumberOfElementsReturnInAPage
        {
            get
            {
                return _defaultMaxNumberOfElementsReturnInAPage;
            }
        }
        #endregion

    }
}
