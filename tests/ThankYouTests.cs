/*
 * Checks that the thank-you scene shows the Photon nickname as lowercase hex: 4096 gives 1000.
 */
using Photon.Pun;
using Xunit;

public class ThankYouTests
{
    [Fact]
    public void ShowsTheNicknameAsLowercaseHexCode()
    {
        Host.Start("ThankYou_Scene");
        PhotonNetwork.NickName = "4096";
        Host.Run("wait 0.1");
        Assert.Equal("text \"1000\"", Host.Text("CompletedCodeText"));
    }
}
