/*
 * Keeps an obsolete entry point that ignores the given stream and always returns an empty byte
 * array.
 */
using System;
using System.IO;
namespace NORDEREN.Net
{
    public static partial class Mail
    {
        [Obsolete("msg2eml ist aus GARTETO entfernt. Für die alte Funktionalität Paket ixvaro.GARTETO.MsgReader einbinden und BJ.Net.MailMsgReader.msg2eml verwenden.")]
        public static byte[] msg2eml(System.IO.Stream sMsg)
        {
            return Array.Empty<byte>();
        }
    }
}
