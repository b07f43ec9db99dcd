// Carries a model download's request and response through WWW2's JSON-parsing thread.
public class ReqHelper
{
    public BestHTTP.HTTPRequest req;
    public BestHTTP.HTTPResponse res;
}
