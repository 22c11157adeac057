/*
 * Round-trips an EatGameMsg message through ProtobufHelper and checks that bytes which do not
 * decode give null.
 */
using EatGameMsg;
using Xunit;

// Job 32: EatGameMsg messages through ProtobufHelper.
public class ProtobufTests
{
    [Fact]
    public void MessageRoundTripsAndBadBytesGiveTheDefault()
    {
        var sent = new MsgSendToAllPlayer { nCommand = 1540, extraMsg = new byte[] { 1, 2, 3 } };

        var back = ProtobufHelper.DeSerialize<MsgSendToAllPlayer>(ProtobufHelper.Serialize(sent));

        Assert.Equal(1540, back.nCommand);
        Assert.Equal(new byte[] { 1, 2, 3 }, back.extraMsg);
        // Three 0xFF bytes do not decode, and DeSerialize returns null instead of throwing.
        Assert.Null(ProtobufHelper.DeSerialize<MsgSendToAllPlayer>(new byte[] { 0xFF, 0xFF, 0xFF }));
    }
}
