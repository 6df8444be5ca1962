/*
 * Removes everything up to and including the first complete "<?...?>" processing instruction. For
 * example, "<?xml version=\"1.0\"?><a/>" becomes "<a/>". Text without "<?", or without a later
 * "?>", is returned unchanged.
 */
using System;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions;

public static class StringExtension
{
    public static string CleanXml(this string content)
    {
        string result;
        int firstQuestion = content.IndexOf("<?", StringComparison.Ordinal);
        int lastQuestion = 0;
        if (firstQuestion >= 0)
        {
            lastQuestion = content.IndexOf("?>", firstQuestion, StringComparison.Ordinal);
        }

        if (firstQuestion >= 0 && lastQuestion >= 0)
        {
            result = content.Substring(lastQuestion + 2, content.Length - (lastQuestion + 2));
        }
        else
        {
            result = content;
        }

        return result;
    }
}
