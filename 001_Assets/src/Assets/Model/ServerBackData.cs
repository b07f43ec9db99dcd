/*
 * Plain container of error and message strings plus an untyped object result.
 */
namespace Oblavel
{
	class ServerBackData
	{
		public string error;
		public string message;
		public object result;
	}
}
