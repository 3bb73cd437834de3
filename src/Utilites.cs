/*
 * Static helpers for object creation and UI lookup, sound loading, email checks and sending,
 * rich-text timer and number formatting, a connectivity probe, password-based string encryption,
 * and GZip compression. Encrypt and Decrypt must derive the same key and IV from the password.
 * CompressString writes exactly the pipe-separated format that DecompressString parses.
 * RectsMoover keeps per-rect indexes that step UI rects around a loop of points across repeated
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter
{
    public class Utilites
    {
        public Utilites()
        {
        }

        public static GameObject CreateObject(GameObject obj, Vector3 pos)
        {
            return CreateObject(obj, null, pos);
        }

        /// <summary>
        /// The parent is assigned before localPosition, so pos is relative to the parent when one
        /// is given, and a world position when parent is null.
        /// </summary>
        public static GameObject CreateObject(GameObject obj, GameObject parent, Vector3 pos)
        {
            var temp = UnityEngine.Object.Instantiate(obj) as GameObject;
            if (parent != null) temp.transform.parent = parent.transform;
            temp.transform.localPosition = pos;
            return temp;
        }

        /// <summary>
        /// Looks name up under the root object Canvas, or under CanvasGlobe when isWorldCanvas is
        /// true. Name may be a slash-separated path. A missing root or child ends in a
        /// NullReferenceException rather than a null result.
        /// </summary>
        public static GameObject Find(string name, bool isWorldCanvas = false)
        {
            GameObject canvas;
            if (!isWorldCanvas)
                canvas = GameObject.Find("Canvas");
            else
                canvas = GameObject.Find("CanvasGlobe");
            var result = canvas.transform.Find(name).gameObject;
            return result;
        }

        public static void GetAllSoundsInFolder(string folderName, out AudioClip[] list)
        {
            // An element whose cast fails is logged and left null, so the array length always
            // equals the number of loaded assets.
            var clips = Resources.LoadAll(folderName, typeof (AudioClip));
            list = new AudioClip[clips.Length];
            for (var i = 0; i < clips.Length; i++)
            {
                try
                {
                    list[i] = (AudioClip) clips[i];
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message);
                }
            }
        }

        public static bool IsValidEmail(string email)
        {
            var strRegex = @"^[-a-zA-Z0-9][-.a-zA-Z0-9]*@[-.a-zA-Z0-9]+(\.[-.a-zA-Z0-9]+)*\.
    (com|edu|info|gov|int|mil|net|org|biz|name|museum|coop|aero|pro|tv|[a-zA-Z]{2})$";
            var re = new Regex(strRegex, RegexOptions.IgnorePatternWhitespace);
            var isValid = false;
            if (string.IsNullOrEmpty(email))
                isValid = false;
            else
                isValid = re.IsMatch(email);
            return isValid;
        }

        public static string GetTimersFormat(TimeSpan time, int size,
            string mainColorCode = "#FFFFFFFF", string secondaryColorCode = "#FFFFFFFF", bool isUseBold = true)
        {
            var format = string.Empty;

            // Any span at or under 60 seconds, including zero and negative ones, overrides both
            // colours with red.
            if (time.TotalSeconds <= 60)
            {
                mainColorCode = "#FF0000FF";
                secondaryColorCode = "#FF0000FF";
            }

            // Under a day, leading zero units are left out but inner zeros are kept: 90 s gives 1
            // m 30 s, and 1 h 0 m 5 s keeps the 0 m. Unit labels use size * 0.8, so a size of 20
            // gives labels of 16.
            if (time.TotalHours < 24)
            {
                if (time.Hours > 0)
                {
                    format += "<size=" + size + ">" + (isUseBold ? "<b>" : string.Empty) +
                              "<color=" + mainColorCode + ">" + time.Hours + "</color>" + (isUseBold ? "</b>" : string.Empty) +
                              "</size><size=" + (size * 0.8f) + "><color=" + secondaryColorCode + "> h </color></size>";
                }
                if (time.Minutes > 0 || time.Hours > 0)
                {
                    format += "<size=" + size + ">" + (isUseBold ? "<b>" : string.Empty) +
                              "<color=" + mainColorCode + ">" + time.Minutes + "</color>" + (isUseBold ? "</b>" : string.Empty) +
                              "</size><size=" + (size * 0.8f) + "><color=" + secondaryColorCode + "> m </color></size>";
                }
                if (time.Seconds > 0 || time.Minutes > 0 || time.Hours > 0)
                {
                    format += "<size=" + size + ">" + (isUseBold ? "<b>" : string.Empty) +
                              "<color=" + mainColorCode + ">" + time.Seconds + "</color>" + (isUseBold ? "</b>" : string.Empty) +
                              "</size><size=" + (size * 0.8f) + "><color=" + secondaryColorCode + "> s </color></size>";
                }
                // TimeSpan components are negative for negative spans, so zero or negative spans
                // fail every > 0 check above and print only PROCESSING.
                if (time.TotalSeconds <= 0)
                {
                    format += "<size=" + size + ">" + (isUseBold ? "<b>" : string.Empty) +
                              "<color=" + mainColorCode + ">PROCESSING</color>" + (isUseBold ? "</b>" : string.Empty) +
                              "</size>";
                }
            }
            else
            {
                // From 24 hours up, days always print, followed by hours and minutes but never
                // seconds, so exactly 24 h reads 1 d 0 h 0 m.
                format += "<size=" + size + ">" + (isUseBold ? "<b>" : string.Empty) + "<color=" + mainColorCode + ">" +
                    time.Days + "</color>" + (isUseBold ? "</b>" : string.Empty) +
                    "</size><size=" + (size * 0.8f) + "><color=" + secondaryColorCode + "> d </color></size>";
                if (time.Days > 0 || time.Hours > 0)
                {
                    format += "<size=" + size + ">" + (isUseBold ? "<b>" : string.Empty) +
                        "<color=" + mainColorCode + ">" + time.Hours + "</color>" + (isUseBold ? "</b>" : string.Empty) +
                        "</size><size=" + (size * 0.8f) + "><color=" + secondaryColorCode + "> h </color></size>";
                }
                if (time.Days > 0 || time.Hours > 0 || time.Minutes > 0)
                {
                    format += "<size=" + size + ">" + (isUseBold ? "<b>" : string.Empty) +
                        "<color=" + mainColorCode + ">" + time.Minutes + "</color>" + (isUseBold ? "</b>" : string.Empty) +
                        "</size><size=" + (size * 0.8f) + "><color=" + secondaryColorCode + "> m </color></size>";
                }
            }
            return format;
        }

        /// <summary>
        /// The comma in these custom formats turns on grouping with the current culture's
        /// separator: 1234 becomes 1,234 and 1234567 becomes 1,234,567. Values under 1000,
        /// negatives included, use the plain ToString.
        /// </summary>
        public static string GetComaFormat(int value)
        {
            if (value > 999999)
                return value.ToString("0,000,000");
            if (value < 1000)
                return value.ToString();
            return value.ToString("0,000");
        }

        /// <summary>
        /// GetHtmlFromUri returns text only for a status from 200 to 298, so this is true only when
        /// the probe gets such a response.
        /// </summary>
        public static bool IsInternetAvatiable()
        {
            var siteResult = GetHtmlFromUri("https://google.com");
            if (siteResult == string.Empty)
            {
                return false;
            }
            return true;
        }

        public static string GetHtmlFromUri(string resource)
        {
            var html = string.Empty;
            var req = (HttpWebRequest) WebRequest.Create(resource);
            try
            {
                using (var resp = (HttpWebResponse) req.GetResponse())
                {
                    var isSuccess = (int) resp.StatusCode < 299 && (int) resp.StatusCode >= 200;
                    if (isSuccess)
                    {
                        using (var reader = new StreamReader(resp.GetResponseStream()))
                        {
                            // Only one Read of up to 80 characters is taken, and all 80 slots are
                            // appended. A successful result is therefore 80 characters long, with
                            // unused slots left as '\0'.
                            var cs = new char[80];
                            reader.Read(cs, 0, cs.Length);
                            foreach (var ch in cs)
                            {
                                html += ch;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure, including the WebException that GetResponse throws for error
                // statuses, yields an empty string.
                return string.Empty;
            }
            return html;
        }

        /// <summary>
        /// Sends one message with SSL and a 20000 ms timeout on the given port. Each attachment
        /// path is appended directly to Application.dataPath, so it needs its own leading
        /// separator.
        /// </summary>
        public static void SendEmail(string from, string to, string mailTitle, string gMailPass, string subject, string body,
            int port, List<string> attachmentFiles = null)
        {
            var fromAddress = new MailAddress(from, mailTitle);
            var toAddress = new MailAddress(to, "To Name");

            var smtp = new SmtpClient
            {
                Host = "smtp.gmail.com",
                Port = port,
                EnableSsl = true,
                DeliveryMethod = SmtpDeliveryMethod.Network,
                Timeout = 20000
            };
            smtp.EnableSsl = true;
            // This callback is process-wide and governs all later HTTPS and SMTP certificate
            // checks. It accepts a certificate only when no SSL policy errors are reported.
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            using (var message = new MailMessage(fromAddress, toAddress)
            {
                Subject = subject,
                Body = body
            })
            {
                if (attachmentFiles != null)
                    for (var i = 0; i < attachmentFiles.Count; i++)
                        message.Attachments.Add(new Attachment(Application.dataPath + attachmentFiles[i]));

                smtp.Send(message);
            }
        }

        /// <summary>
        /// The text is UTF-8 encoded, encrypted under the key string, and returned as Base64;
        /// Decrypt reverses each step.
        /// </summary>
        public static string Encrypt(string value, string key)
        {
            return Convert.ToBase64String(
                Encrypt(Encoding.UTF8.GetBytes(value), key));
        }

        /// <summary>
        /// Returns null when a CryptographicException is raised, such as a padding failure from a
        /// wrong key. Malformed Base64 still throws a FormatException.
        /// </summary>
        public static string Decrypt(string value, string key)
        {
            var result = string.Empty;
            try
            {
                using (var cs = InternalDecrypt(Convert.FromBase64String(value), key))
                using (var sr = new StreamReader(cs))
                {
                    result = sr.ReadToEnd();
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// The bytes passed as key are what gets encrypted, and value is the password. This method
        /// and InternalDecrypt derive a 16-byte key with the same fixed salt and use the same fixed
        /// IV, so equal inputs give equal output and the decryptor can be rebuilt.
        /// </summary>
        private static byte[] Encrypt(byte[] key, string value)
        {
            SymmetricAlgorithm algorithm = Rijndael.Create();
            var rgb = new Rfc2898DeriveBytes(value, new byte[16]);
            var transform = algorithm.CreateEncryptor(rgb.GetBytes(16), new byte[16]);
            byte[] result = null;
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(key, 0, key.Length);
                    cs.FlushFinalBlock();
                    result = ms.ToArray();
                    ms.Close();
                    ms.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// The returned stream decrypts lazily as it is read, so errors surface inside Decrypt's
        /// try during ReadToEnd. The caller owns and disposes the stream.
        /// </summary>
        private static CryptoStream InternalDecrypt(byte[] key, string value)
        {
            SymmetricAlgorithm algorithm = Rijndael.Create();
            var rgb = new Rfc2898DeriveBytes(value, new byte[16]);
            var transform = algorithm.CreateDecryptor(rgb.GetBytes(16), new byte[16]);
            var buffer = new MemoryStream(key);
            return new CryptoStream(buffer, transform, CryptoStreamMode.Read);
        }

        /// <summary>
        /// GZip-compresses the UTF-8 text and writes each byte as a decimal number joined by '|',
        /// for example bytes 31, 139, 8 give 31|139|8. Null or empty input gives an empty string.
        /// </summary>
        public static string CompressString(string str)
        {
            var compBytes = new byte[0];
            if (!string.IsNullOrEmpty(str))
            {
                var bytes = Encoding.UTF8.GetBytes(str);
                using (var mStrm = new MemoryStream())
                {
                    using (var gzStrm = new GZipStream(mStrm, CompressionMode.Compress))
                    {
                        gzStrm.Write(bytes, 0, bytes.Length);
                    }
                    // The GZip stream is closed first so that its final block and footer are in
                    // the buffer.
                    compBytes = mStrm.ToArray();
                }
            }

            var returnStr = string.Empty;
            for (var i = 0; i < compBytes.Length; i++)
            {
                returnStr += i < compBytes.Length - 1 ? compBytes[i] + "|" : compBytes[i] + string.Empty;
            }
            return returnStr;
        }

        /// <summary>
        /// Each '|' part must parse as a value from 0 to 255, or byte.Parse throws. A null input
        /// passes this check and fails at Split.
        /// </summary>
        public static string DecompressString(string str)
        {
            if (str == string.Empty)
                return string.Empty;
            var parse = str.Split('|');
            var compBytes = new byte[parse.Length];
            for (var i = 0; i < parse.Length; i++)
            {
                compBytes[i] = byte.Parse(parse[i]);
            }
            var result = string.Empty;
            if (compBytes != null && compBytes.Length > 0)
            {
                using (var mStrm = new MemoryStream(compBytes))
                {
                    using (var gzStrm = new GZipStream(mStrm, CompressionMode.Decompress))
                    {
                        using (var outFile = new StreamReader(gzStrm))
                        {
                            result = outFile.ReadToEnd();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only ASCII 0 to 9 are accepted, and an empty string returns true.
        /// </summary>
        public static bool IsDigitsOnly(string str)
        {
            foreach (var c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Removes whitespace from the end, then the start, writing back through ref; an
        /// all-whitespace string ends up empty.
        /// </summary>
        public static void RemoveFirstLastWhiteSpases(ref string someString)
        {
            while (someString.Length > 0 && Char.IsWhiteSpace(someString[someString.Length - 1]))
            {
                someString = someString.Remove(someString.Length - 1, 1);
            }
            while (someString.Length > 0 && Char.IsWhiteSpace(someString[0]))
            {
                someString = someString.Remove(0, 1);
            }
        }
    }

    public static class UtilitesExtensions
    {
        public static string Encrypt(this string value, string key) { return Utilites.Encrypt(value, key); }
        public static string Decrypt(this string value, string key) { return Utilites.Decrypt(value, key); }
    }

    public class RectsMoover
    {
        private bool _isMovementStart;
        private RectTransform[] _rects;
        private int[] _movementIndexes;
        private Vector2[] _movesPoints;

        /// <summary>
        /// movesPoints needs at least one more entry than rects, because rect i starts on point i
        /// and first heads for point i + 1.
        /// </summary>
        public RectsMoover(RectTransform[] rects, Vector2[] movesPoints)
        {
            _rects = rects;
            _movementIndexes = new int[_rects.Length];
            _movesPoints = movesPoints;
        }

        public void MoveRectsBetweenPoints()
        {
            for (var i = 0; i < _rects.Length; i++)
            {
                if (_rects[i] != null)
                {
                    // On the first pass each rect snaps to its own point. The flag is set only
                    // when the last rect is reached and is non-null.
                    if (!_isMovementStart)
                    {
                        _rects[i].anchoredPosition = _movesPoints[i];
                        _movementIndexes[i] = i;
                        if (i == _rects.Length - 1)
                        {
                            _isMovementStart = true;
                        }
                    }
                    // The step is i + 1 units per call, so later rects move faster. MoveTowards
                    // lands exactly on the target when it is within one step, which lets the
                    // equality checks below succeed.
                    _rects[i].anchoredPosition = Vector2.MoveTowards(_rects[i].anchoredPosition, _movesPoints[_movementIndexes[i] + 1], i + 1);
                    if (_rects[i].anchoredPosition.x == _movesPoints[_movementIndexes[i] + 1].x)
                    {
                        if (_rects[i].anchoredPosition.y == _movesPoints[_movementIndexes[i] + 1].y)
                        {
                            _movementIndexes[i]++;
                            // The index wraps to -1 so the next target is point 0. With 4 points,
                            // arriving at point 3 raises the index to 3, which then resets to -1.
                            if (_movementIndexes[i] >= _movesPoints.Length - 1)
                            {
                                _movementIndexes[i] = -1;
                            }
                        }
                    }
                }
            }
        }
    }
}
