using Xunit;

public class SmokeTests
{
    [Fact]
    public void BridgeStarts()
    {
        using (Host host = new Host())
        {
            Assert.NotNull(host.Server);
        }
    }
}
