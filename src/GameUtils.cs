using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;

public static class GameUtils
{
    /// <summary>
    /// GameObject匀速旋转（只绕Y轴旋转）
    /// </summary>
    /// <param name="go">objectA</param>
    /// <param name="angle">旋转的角度</param>
    /// <param name="speed">旋转速度</param>
    public static void UniformRotate(GameObject go, float angle, float speed)
    {
        // The target is rebuilt from the current rotation on every call, so repeated calls never
        // arrive: the object keeps turning about Y at speed degrees per second in the direction of
        // angle's sign. Slerp takes the shorter arc, so an angle above 180 turns the other way.
        Vector3 localEuler = go.transform.localRotation.eulerAngles;
        localEuler.y += angle;
        Quaternion qua = Quaternion.Euler(localEuler);
        // Dividing speed by the remaining angle gives the Slerp fraction that covers
        // speed*deltaTime degrees. Example: speed 90, angle 45, deltaTime 0.02 gives 90/45*0.02 =
        // 0.04, and 4% of 45 is 1.8 degrees. A zero angle with non-zero speed gives infinity,
        // which Slerp clamps to 1.
        float rate = speed / Quaternion.Angle(go.transform.localRotation, qua) * Time.deltaTime;
        // NaN arises only from 0/0, when speed and the remaining angle are both zero; the rotation
        // is then left as it is.
        if (!float.IsNaN(rate))
        {
            go.transform.localRotation = Quaternion.Slerp(go.transform.localRotation, qua, rate);
        }
    }

    /// <summary>
    /// GameObject匀速旋转到某个角度（只绕Y轴旋转）
    /// </summary>
    /// <param name="go">objectA</param>
    /// <param name="angle">旋转的角度</param>
    /// <param name="speed">旋转速度</param>
    public static void UniformRotateToAngle(GameObject go, float angle, float speed)
    {
        Vector3 localEuler = go.transform.localRotation.eulerAngles;
        // Only Y is replaced, so X and Z tilt are kept. Once the remaining angle is within one
        // step, the fraction reaches 1 and the rotation lands exactly on the target.
        localEuler.y = angle;
        Quaternion qua = Quaternion.Euler(localEuler);
        float rate = speed / Quaternion.Angle(go.transform.localRotation, qua) * Time.deltaTime;
        if (!float.IsNaN(rate))
        {
            go.transform.localRotation = Quaternion.Slerp(go.transform.localRotation, qua, rate);
        }
    }

    /// <summary>
    /// GameObject匀速看向另一个GameObject
    /// </summary>
    /// <param name="go"></param>
    /// <param name="target"></param>
    public static void UniformLookAt(GameObject go, GameObject target, float speed)
    {
        UniformLookAt(go, target.transform.position, speed);
    }

    /// <summary>
    /// GameObject匀速看向某个点
    /// </summary>
    /// <param name="go"></param>
    /// <param name="position"></param>
    public static void UniformLookAt(GameObject go, Vector3 position, float speed)
    {
        // Turns the whole world rotation, pitch included, toward the point, unlike
        // UniformLookAtFromY, which changes yaw only.
        Quaternion qua = Quaternion.LookRotation(position - go.transform.position);
        float rate = speed / Quaternion.Angle(go.transform.rotation, qua) * Time.deltaTime;
        if (!float.IsNaN(rate))
        {
            go.transform.rotation = Quaternion.Slerp(go.transform.rotation, qua, rate);
        }
    }

    /// <summary>
    /// GameObject匀速旋转到目标角度
    /// </summary>
    /// <param name="go"></param>
    /// <param name="rotation"></param>
    /// <param name="speed"></param>
    public static void UniformRotateTo(GameObject go, Vector3 rotation, float speed, bool local)
    {
        UniformRotateTo(go, Quaternion.Euler(rotation), speed, local);
    }
    /// <summary>
    /// GameObject匀速旋转到目标角度
    /// </summary>
    /// <param name="go"></param>
    /// <param name="rotation"></param>
    /// <param name="speed"></param>
    /// <param name="local"></param>
    public static void UniformRotateTo(GameObject go, Quaternion rotation, float speed, bool local)
    {
        // local picks whether the target is compared with and written to localRotation or the
        // world rotation; the step maths matches UniformRotate.
        if (local)
        {
            float rate = speed / Quaternion.Angle(go.transform.localRotation, rotation) * Time.deltaTime;
            if (!float.IsNaN(rate))
            {
                go.transform.localRotation = Quaternion.Slerp(go.transform.localRotation, rotation, rate);
            }
        }
        else
        {
            float rate = speed / Quaternion.Angle(go.transform.rotation, rotation) * Time.deltaTime;
            if (!float.IsNaN(rate))
            {
                go.transform.rotation = Quaternion.Slerp(go.transform.rotation, rotation, rate);
            }
        }
    }

    /// <summary>
    /// GameObject匀速看向另一个GameObject(Y轴)
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="target">Target.</param>
    /// <param name="speed">Speed.</param>
    public static void UniformLookAtFromY(GameObject go, GameObject target, float speed, bool local)
    {
        UniformLookAtFromY(go, target.transform.position, speed, local);
    }

    /// <summary>
    /// GameObject匀速看向某个点(Y轴)
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="targetPostion">Target postion.</param>
    /// <param name="speed">Speed.</param>
    public static void UniformLookAtFromY(GameObject go, Vector3 targetPostion, float speed, bool local)
    {
        if (local)
        {
            Vector3 vector = go.transform.localEulerAngles;
            Vector3 direction = targetPostion - go.transform.position;
            // A target at the object's own position has no direction, so nothing changes.
            if (direction != Vector3.zero)
            {
                // Only the yaw of the world-space direction is taken. The other two Euler angles
                // stay from the current rotation, so the object turns flat about Y.
                vector.y = Quaternion.LookRotation(direction).eulerAngles.y;
                Quaternion targetRotation = Quaternion.Euler(vector);
                // Uses Time.fixedDeltaTime, so speed is in degrees per second only when this is
                // called once per physics step, such as from FixedUpdate.
                float rate = speed / Quaternion.Angle(go.transform.localRotation, targetRotation) * Time.fixedDeltaTime;
                if (!float.IsNaN(rate))
                {
                    // speed -1 snaps straight to the target. The NaN check before it still passes,
                    // since -1 divided by a zero angle is negative infinity, not NaN.
                    if (speed == -1)
                    {
                        go.transform.localRotation = targetRotation;
                    }
                    else
                    {
                        go.transform.localRotation = Quaternion.Slerp(go.transform.localRotation, targetRotation, rate);
                    }
                }
            }
        }
        else
        {
            Vector3 vector = go.transform.eulerAngles;
            Vector3 direction = targetPostion - go.transform.position;
            if (direction != Vector3.zero)
            {
                vector.y = Quaternion.LookRotation(direction).eulerAngles.y;
                Quaternion targetRotation = Quaternion.Euler(vector);
                float rate = speed / Quaternion.Angle(go.transform.rotation, targetRotation) * Time.fixedDeltaTime;
                if (!float.IsNaN(rate))
                {
                    if (speed == -1)
                    {
                        go.transform.rotation = targetRotation;
                    }
                    else
                    {
                        go.transform.rotation = Quaternion.Slerp(go.transform.rotation, targetRotation, rate);
                    }
                }
            }
        }
    }

    /// <summary>
    /// GameObject匀速移动某段距离
    /// </summary>
    /// <param name="go"></param>
    /// <param name="vec"></param>
    /// <param name="speed"></param>
    public static void UniformMove(GameObject go, Vector3 vec, float speed)
    {
        // Because pos is rebuilt from the current position on each call, the object keeps moving
        // along vec at speed units per second instead of stopping after vec's length. Example: vec
        // (0,0,2), speed 4 and fixedDeltaTime 0.02 give 4/2*0.02 = 0.04, and 4% of 2 is 0.08 units
        // per step.
        Vector3 pos = go.transform.localPosition + vec;
        float rate = speed / Vector3.Distance(go.transform.localPosition, pos) * Time.fixedDeltaTime;
        if (!float.IsNaN(rate))
        {
            go.transform.localPosition = Vector3.Lerp(go.transform.localPosition, pos, rate);
        }
    }

    /// <summary>
    /// GameObject匀速移动到某点
    /// </summary>
    /// <param name="go"></param>
    /// <param name="vec"></param>
    /// <param name="speed"></param>
    public static void UniformMoveToPosition(GameObject go, Vector3 vec, float speed)
    {
        // vec is a local-space target. Each call moves speed*fixedDeltaTime toward it, and when
        // that step exceeds the remaining distance, Lerp's clamp to 1 places the object exactly on
        // vec.
        float rate = speed / Vector3.Distance(go.transform.localPosition, vec) * Time.fixedDeltaTime;
        if (!float.IsNaN(rate))
        {
            go.transform.localPosition = Vector3.Lerp(go.transform.localPosition, vec, rate);
        }
    }

    /// <summary>
    /// 获取地面坐标
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="isLocalLocation"></param>
    public static Vector3 GetSurfacePosition(Vector3 pos, bool isLocalLocation)
    {
        // The ray starts 2 units above pos when isLocalLocation is set, otherwise 100. With the
        // 200 unit cast, it reaches 198 or 100 units below pos.
        Vector3 origin = pos + (Vector3.up * (isLocalLocation ? 2 : 100));
        Vector3 point = Vector3.zero;
        GetSurfacePosition(origin, ref point);
        return point;
    }

    /// <summary>
    /// 获取地面坐标
    /// </summary>
    /// <param name="go"></param>
    /// <param name="distance"></param>
    /// <param name="isLocalLocation"></param>
    public static Vector3 GetSurfacePosition(GameObject go, float distance, bool isLocalLocation)
    {
        Vector3 to = go.transform.forward;
        to.y = 0;
        // forward is flattened before normalizing, so the sample point lies distance units ahead
        // on the horizontal plane whatever the pitch. A forward pointing straight up or down
        // normalizes to zero and samples directly below go.
        Vector3 origin = go.transform.position + (to.normalized * distance) + (Vector3.up * (isLocalLocation ? 2 : 100));
        Vector3 point = Vector3.zero;
        GetSurfacePosition(origin, ref point);
        return point;
    }

    /// <summary>
    /// 获取地面坐标
    /// </summary>
    /// <param name="go"></param>
    /// <param name="target"></param>
    /// <param name="distance"></param>
    /// <param name="isLocalLocation"></param>
    public static Vector3 GetSurfacePosition(GameObject go, Vector3 target, float distance, bool isLocalLocation)
    {
        Vector3 origin = go.transform.position;
        // Starting from the higher of the two heights keeps the ray above both ends. Example: go
        // at (0,0,0), target (10,5,0), distance 3 and isLocalLocation true give a ray origin of
        // (0,5,0)+(3,0,0)+(0,2,0) = (3,7,0).
        origin.y = Mathf.Max(origin.y, target.y);
        Vector3 from = go.transform.position;
        // Both Y values are zeroed so the direction toward the target is horizontal.
        from.y = 0;
        target.y = 0;
        Vector3 rayOrigin = origin + ((target - from).normalized * distance) + (Vector3.up * (isLocalLocation ? 2 : 100));
        Vector3 point = Vector3.zero;
        GetSurfacePosition(rayOrigin, ref point);
        return point;
    }

    private static void GetSurfacePosition(Vector3 origin, ref Vector3 point)
    {
        // With no qualifying hit, the result stays at x 0, z 0, y -1000, since point starts as
        // Vector3.zero; callers can test y for that value.
        point.y = -1000f;
        Ray ray = new Ray(origin, Vector3.down);
        // Layer mask 1 lets only layer 0 be hit, and every hit along 200 units is returned, not
        // just the first.
        var hits = Physics.RaycastAll(ray, 200f, 1);
        string hitName = "default";
        if (hits.Length != 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                // A hit counts only when its collider, or the collider's direct parent, is named
                // "default"; among those, the highest point wins, so the topmost qualifying
                // surface is returned.
                if (hits[i].collider.name == hitName || (hits[i].collider.transform.parent != null && hits[i].collider.transform.parent.name == hitName))
                {
                    if (hits[i].point.y > point.y)
                    {
                        point = hits[i].point;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 得到Vector3
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static Vector3 GetVector3FromString(string str)
    {
        // Null or empty input returns Vector3.zero without logging. A wrong part count or an empty
        // part logs an error and also returns zero.
        if (!string.IsNullOrEmpty(str))
        {
            string[] values = str.Split(',');
            if (values.Length != 3)
            {
                Debug.LogError("Vector3 format length error.");
            }
            else
            {
                if (string.IsNullOrEmpty(values[0]) || string.IsNullOrEmpty(values[1]) || string.IsNullOrEmpty(values[2]))
                {
                    Debug.LogError("Vector3 format value is null.");
                }
                else
                {
                    // float.Parse follows the current culture and throws on a part that is not a
                    // number, such as the middle part of "1,a,3".
                    return new Vector3(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
                }
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// 得到Vector3
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static Vector3 GetVector3FromString(string str, int startIndex)
    {
        // Takes three parts starting at startIndex. Example: "9,9,1,2,3" with startIndex 2 gives
        // "1,2,3", so (1,2,3). An out-of-range index makes GetCommaString log and return an empty
        // string, which then yields Vector3.zero.
        return GetVector3FromString(GetCommaString(str, ',', startIndex, 3));
    }

    /// <summary>
    /// 得到Quaternion
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static Quaternion GetQuaternionFromString(string str)
    {
        // new Quaternion() is all zeros, not Quaternion.identity, and that is what every failure
        // path returns. Parsed components are used as given, not normalized.
        Quaternion qua = new Quaternion();

        if (!string.IsNullOrEmpty(str))
        {
            string[] values = str.Split(',');
            if (values.Length != 4)
            {
                Debug.LogError("Vector3 format length error.");
            }
            else
            {
                if (string.IsNullOrEmpty(values[0]) || string.IsNullOrEmpty(values[1]) || string.IsNullOrEmpty(values[2]) || string.IsNullOrEmpty(values[3]))
                {
                    Debug.LogError("Vector3 format value is null.");
                }
                else
                {
                    qua = new Quaternion(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]), float.Parse(values[3]));
                    return qua;
                }
            }
        }
        return qua;
    }

    /// <summary>
    /// 得到字符串
    /// </summary>
    /// <param name="vec"></param>
    /// <returns></returns>
    public static string GetStringFromVector3(Vector3 vec)
    {
        // F2 rounds to two decimals in the current culture, without group separators, so 1.234
        // becomes "1.23" and a round trip loses detail below 0.01.
        return string.Format("{0:F2},{1:F2},{2:F2}", vec.x, vec.y, vec.z);
    }

    /// <summary>
    /// 得到字符串
    /// </summary>
    /// <param name="qua"></param>
    /// <returns></returns>
    public static string GetStringFromQuaternion(Quaternion qua)
    {
        // N2 rounds each component to two decimals, so 0.7071 becomes "0.71", and a round trip
        // through GetQuaternionFromString gives a slightly non-unit quaternion.
        return string.Format("{0:N2},{1:N2},{2:N2},{3:N2}", qua.x, qua.y, qua.z, qua.w);
    }

    /// <summary>
    /// 得到字符串(startIndex是包括的)
    /// </summary>
    /// <param name="str"></param>
    /// <param name="separator"></param>
    /// <param name="startIndex"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static string GetCommaString(string str, char separator, int startIndex, int length)
    {
        // str is split before any check, so a null str throws here.
        string[] strArray = str.Split(separator);
        string result = string.Empty;
        int count = 0;

        // A startIndex equal to the part count passes this check and is caught by the next one
        // unless length is 0.
        if (startIndex < 0 || startIndex > strArray.Length)
        {
            Debug.LogError("ArgumentOutOfRangeException: Cannot be negative.");
        }
        else
        {
            if (startIndex + length > strArray.Length)
            {
                Debug.LogError("ArgumentOutOfRangeException: startIndex + length > this.length.");
            }
            else
            {
                // Parts from startIndex on are counted, and only the first length of them are
                // kept, with the separator added after all but the last. Example: "1,2,3,4,5",
                // startIndex 1 and length 3 give "2,3,4". Every error path returns an empty
                // string.
                for (int i = 0; i < strArray.Length; i++)
                {
                    if (i >= startIndex)
                    {
                        count++;
                        if (count <= length)
                        {
                            if (count < length)
                            {
                                result += strArray[i] + separator;
                            }
                            else
                            {
                                result += strArray[i];
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 获取参数值
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="key"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static T GetValueFromArgs<T>(string key, params object[] args)
    {
        // args is read as key, value, key, value; an odd count logs an error and returns
        // default(T).
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Args length error");
        }
        else
        {
            for (int i = 0; i < args.Length; i += 2)
            {
                // Keys are matched by ToString, so a non-string key such as the int 5 matches "5",
                // and a null key entry throws.
                if (args[i].ToString() == key)
                {
                    // The cast unboxes, so T must match the stored type exactly: an int value read
                    // as float throws InvalidCastException.
                    return (T)args[i + 1];
                }
            }
        }
        return default(T);
    }

    /// <summary>
    /// 序列化(XML)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="o"></param>
    /// <param name="filePath"></param>
    public static void Serialize<T>(T o, string filePath)
    {
        // Any failure is logged as an error. false overwrites an existing file.
        try
        {
            // XmlSerializer writes only public fields and properties and needs T to have a
            // parameterless constructor.
            XmlSerializer xmlFormatter = new XmlSerializer(typeof(T));
            using StreamWriter writer = new StreamWriter(filePath, false);
            xmlFormatter.Serialize(writer, o);
            writer.Flush();
            writer.Close();
        }
        catch (Exception _e)
        {
            Debug.LogError(_e.Message);
        }
    }

    /// <summary>
    /// 序列化并编码(XML)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="o"></param>
    /// <param name="filePath"></param>
    public static void SerializeEncrypt<T>(T o, string filePath)
    {
        // Unlike Serialize, this has no exception handling, so failures reach the caller.
        MemoryStream stream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(typeof(T));
        xs.Serialize(stream, o);
        stream.Position = 0;
        StreamReader sr = new StreamReader(stream);
        string xml = sr.ReadToEnd();

        StreamWriter sw = new StreamWriter(filePath, false);
        // The file holds the XML as comma separated decimal character codes from StringToAscii,
        // not as readable XML; DeSerializeDecode reverses this.
        sw.Write(StringToAscii(xml));
        sw.Close();
        sr.Close();

        stream.Close();
        sw.Dispose();
        sr.Dispose();
        stream.Dispose();
    }

    /// <summary>
    /// 解码反序列化(XML)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filePath"></param>
    public static T DeSerializeDecode<T>(string filePath)
    {
        using StreamReader sr = new StreamReader(filePath);
        // A missing file, bad codes or XML that does not match T all raise exceptions that reach
        // the caller.
        string codes = sr.ReadToEnd();

        StringReader reader = new StringReader(AsciiToString(codes));
        XmlSerializer formatter = new XmlSerializer(typeof(T));
        T t = (T)formatter.Deserialize(reader);
        sr.Close();
        reader.Close();

        sr.Dispose();
        reader.Dispose();
        return t;
    }

    /// <summary>
    /// 反序列化(XML)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filePath"></param>
    public static T DeSerialize<T>(string filePath)
    {
        // Every exception is swallowed, so a missing file and malformed XML both return
        // default(T), which is null for a class.
        try
        {
            XmlSerializer formatter = new XmlSerializer(typeof(T));
            using StreamReader reader = new StreamReader(filePath);
            T t = (T)formatter.Deserialize(reader);
            reader.Close();
            return t;
        }
        catch (Exception)
        {
        }
        return default(T);
    }

    /// <summary>
    /// 反序列化xml数据(xml数据流)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="xml"></param>
    public static T DeSerializeString<T>(string xml)
    {
        try
        {
            // As in DeSerialize, any failure silently returns default(T).
            StringReader reader = new StringReader(xml);
            XmlSerializer formatter = new XmlSerializer(typeof(T));
            return (T)formatter.Deserialize(reader);
        }
        catch (Exception)
        {
        }
        return default(T);
    }

    /// <summary>
    /// 字符转二进制
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string StringToByte(string s)
    {
        // Encoding.Unicode is UTF-16 little endian, so each char yields two bytes, low byte first,
        // and each byte becomes 8 binary digits. Example: "A" gives bytes 65 and 0, so
        // "0100000100000000".
        byte[] bytes = Encoding.Unicode.GetBytes(s);
        StringBuilder builder = new StringBuilder(bytes.Length * 8);
        foreach (byte b in bytes)
        {
            builder.Append(Convert.ToString(b, 2).PadLeft(8, '0'));
        }
        return builder.ToString();
    }

    /// <summary>
    /// 二进制转字符
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string ByteToString(string s)
    {
        // Only the first run of whole 8-digit groups is used, and Captures holds each group of
        // that run. Any other character ends the run, trailing digits fewer than 8 are dropped,
        // and the bytes are decoded back as UTF-16 little endian.
        CaptureCollection cs = Regex.Match(s, "([01]{8})+").Groups[1].Captures;
        byte[] bytes = new byte[cs.Count];
        for (int i = 0; i < cs.Count; i++)
        {
            bytes[i] = Convert.ToByte(cs[i].Value, 2);
        }
        return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// 字符转Unicode
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string StringToUnicode(string s)
    {
        char[] charbuffers = s.ToCharArray();
        byte[] buffer;
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < charbuffers.Length; i++)
        {
            buffer = Encoding.Unicode.GetBytes(charbuffers[i].ToString());
            builder.Append(string.Format("\\u{0:X2}{1:X2}", buffer[1], buffer[0]));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Unicode转字符
    /// </summary>
    /// <param name="srcText"></param>
    /// <returns></returns>
    public static string UnicodeToString(string srcText)
    {
        string dst = "";
        string src = srcText;
        int len = srcText.Length / 6;
        for (int i = 0; i <= len - 1; i++)
        {
            string str = src.Substring(0, 6).Substring(2);
            src = src.Substring(6);
            byte[] bytes = new byte[2];
            // The first hex pair is the high byte, so it goes to index 1 for little endian
            // decoding, reversing StringToUnicode.
            bytes[1] = byte.Parse(int.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
            bytes[0] = byte.Parse(int.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
            dst += Encoding.Unicode.GetString(bytes);
        }
        return dst;
    }

    /// <summary>
    /// 字符转ASCII
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string StringToAscii(string s)
    {
        string Ascii = string.Empty;
        foreach (char c in s)
        {
            // Each UTF-16 code unit is written as its decimal value, values above 127 included, so
            // "Hi" gives "72,105".
            Ascii += ((int)c).ToString() + ",";
        }
        if (Ascii.Length > 0)
        {
            // Drops the trailing comma; empty input stays empty.
            Ascii = Ascii.Substring(0, Ascii.Length - 1);
        }
        return Ascii;
    }

    /// <summary>
    /// ASCII转字符
    /// </summary>
    /// <param name="ascii"></param>
    /// <returns></returns>
    public static string AsciiToString(string ascii)
    {
        string strs = string.Empty;
        // Each comma separated part must be a decimal integer. An empty input splits into one
        // empty part, and int.Parse throws on it, so StringToAscii("") does not round trip.
        string[] ascMsg = ascii.Split(',');
        foreach (string msg in ascMsg)
        {
            strs += ((char)int.Parse(msg)).ToString();
        }
        return strs;
    }

    /// <summary>
    /// 清除TrailRenderer的路径
    /// </summary>
    /// <param name="go"></param>
    public static void FxClearTrail(GameObject go)
    {
        // GetComponentsInChildren includes go itself but skips inactive objects.
        TrailRenderer[] LightTrail = go.GetComponentsInChildren<TrailRenderer>();
        for (int i = 0; i < LightTrail.Length; i++)
        {
            // Clear removes the trail's stored points, so no streak is drawn from earlier
            // positions.
            LightTrail[i].Clear();
        }
    }

    /// <summary>
    /// Treats the array as key, value pairs and checks only even indices. object.Equals needs a
    /// string equal to key, so unlike GetValueFromArgs an int 5 does not match "5".
    /// </summary>
    public static bool Contains(this object[] source, string key)
    {
        if (source.Length % 2 != 0)
        {
            Debug.LogError("object[] length error");
        }
        else
        {
            for (int i = 0; i < source.Length; i += 2)
            {
                if (object.Equals(source[i], key))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static T GetValue<T>(this object[] source, string key)
    {
        if (source.Length % 2 != 0)
        {
            Debug.LogError("object[] length error");
        }
        else
        {
            for (int i = 0; i < source.Length; i += 2)
            {
                if (object.Equals(source[i], key))
                {
                    // Uses the same pair layout and matching as Contains; the cast unboxes, so T
                    // must match the stored type.
                    return (T)source[i + 1];
                }
            }
        }
        return default(T);
    }

    /// <summary>
    /// Convert NetMessage.Common.Types.Vector3 to UnityEngine.Vector3
    /// </summary>
    /// <param name="vec"></param>
    public static UnityEngine.Vector3 NetVector3ToVector3(NetMessage.Common.Types.Vector3 vec)
    {
        // Copies components one by one between the network message type and Unity's type; the
        // quaternion converters do the same for all four parts.
        return new UnityEngine.Vector3(vec.X, vec.Y, vec.Z);
    }

    /// <summary>
    /// Convert UnityEngine.Vector3 to NetMessage.Common.Types.Vector3
    /// </summary>
    /// <param name="vec"></param>
    public static NetMessage.Common.Types.Vector3 Vector3ToNetVector3(UnityEngine.Vector3 vec)
    {
        NetMessage.Common.Types.Vector3 v = new NetMessage.Common.Types.Vector3();
        v.X = vec.x;
        v.Y = vec.y;
        v.Z = vec.z;
        return v;
    }

    /// <summary>
    /// Convert NetMessage.Common.Types.Quaternion to UnityEngine.Quaternion
    /// </summary>
    /// <param name="quaternion"></param>
    public static UnityEngine.Quaternion NetQuaternionToQuaternion(NetMessage.Common.Types.Quaternion quaternion)
    {
        return new UnityEngine.Quaternion(quaternion.X, quaternion.Y, quaternion.Z, quaternion.W);
    }

    /// <summary>
    /// Convert UnityEngine.Quaternion to NetMessage.Common.Types.Quaternion
    /// </summary>
    /// <param name="quaternion"></param>
    public static NetMessage.Common.Types.Quaternion QuaternionToNetQuaternion(UnityEngine.Quaternion quaternion)
    {
        NetMessage.Common.Types.Quaternion q = new NetMessage.Common.Types.Quaternion();
        q.X = quaternion.x;
        q.Y = quaternion.y;
        q.Z = quaternion.z;
        q.W = quaternion.w;
        return q;
    }

    public static void SetLayer(GameObject go, CommonData.Layer layer)
    {
        SetLayer(go, (int)layer);
    }

    public static void SetLayer(GameObject go, int layer)
    {
        // true includes inactive children, and the result contains go itself, so the whole
        // hierarchy gets the layer.
        Transform[] transforms = go.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in transforms)
        {
            child.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Equality is written "=", not "=="; any unrecognized symbol returns false instead of
    /// throwing.
    /// </summary>
    public static bool CompareInt(int value1, int value2, string symbol)
    {
        switch (symbol)
        {
            case ">":
                return value1 > value2;
            case ">=":
                return value1 >= value2;
            case "<":
                return value1 < value2;
            case "<=":
                return value1 <= value2;
            case "=":
                return value1 == value2;
            case "!=":
                return value1 != value2;
            default:
                break;
        }
        return false;
    }
}
