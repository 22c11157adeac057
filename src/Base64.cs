/*
 * Converts text to and from Base64 using Encoding.Default, so a round trip restores the text only
 * when both sides share that default encoding; any failure returns an empty string.
 */
using System;

/// <summary>
/// Base64Endecode
/// </summary>
public class Base64
{
    public Base64()
    {

    }

    /// <summary>
    /// 将字符串编码成Base64码
    /// </summary>
    /// <param name="value">要编码的字符串</param>
    /// <returns>string</returns>
    public static string Encode(string value)
    {
        try
        {
            // A null value makes GetBytes throw, which the catch turns into String.Empty.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(value);
            return Convert.ToBase64String(bytes);
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// 将Base64码解码成字符串
    /// </summary>
    /// <param name="value">要解码的字符串</param>
    /// <returns>string</returns>
    public static string Decode(string value)
    {
        try
        {
            byte[] bytes = Convert.FromBase64String(value);
            return System.Text.Encoding.Default.GetString(bytes);
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }
}
