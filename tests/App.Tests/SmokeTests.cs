using Xunit;

public class SmokeTests
{
    [Fact]
    public void Runs()
    {
        Assert.Equal("5", StringDecoder.Decode(5));
    }
}
