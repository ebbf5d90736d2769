using Xunit;

public class ModelTests
{
    [Fact]
    public void StationAddGivesNamedStation()
    {
        Station.resize(0);
        int n = Station.add(3, 4);
        Assert.Equal(n, Station.searchIndex_myx(3, 4));
        Assert.Equal("Station 1", System.Text.Encoding.ASCII.GetString((byte[])(System.Array)Station.getName(n).getBytes()));
    }
}
