using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class Util
{
	public Util()
	{
	}

	static public string checkUtf16(string _str)
	{
		string str_return;
		string str_nomal = string.Empty;
		// Turns the two-character text sequences \r\n into a real newline before escapes are
		// decoded.
		_str = _str.Replace("\\r\\n", "\n");
		int index = _str.IndexOf("\\u");

		// Text before the first escape is kept verbatim; when the escape is at position 0, nothing
		// is split off.
		if(index>0){
			str_nomal = _str.Substring(0,index);
			_str = _str.Substring(index,_str.Length-index);
		}

		if (_str.Split (new string[]{"\\u"}, System.StringSplitOptions.None).Length > 1) {
			var unicodeChars = new System.Collections.Generic.List<byte> ();
			var i = 0;
			// The loop stops one char early so Substring(i, 2) stays in range; a leftover last
			// char is appended afterwards.
			for (; i < _str.Length - 1; ) {
				if (_str.Substring (i, 2).CompareTo ("\\u") == 0) {
					i = i + 2;
					unicodeChars.Add (byte.Parse (_str.Substring (i + 2, 2), System.Globalization.NumberStyles.HexNumber));
					unicodeChars.Add (byte.Parse (_str.Substring (i, 2), System.Globalization.NumberStyles.HexNumber));
					i = i + 4;
				} else {
					// Other characters are stored as their low byte followed by 0x00, forming one
					// UTF-16 code unit.
					unicodeChars.Add ((byte)_str.Substring (i, 1).ToCharArray () [0]);
					unicodeChars.Add ((byte)0x00);
					i++;
				}
			}
			if (i < _str.Length) {
				unicodeChars.Add ((byte)_str.Substring (i, 1).ToCharArray () [0]);
				unicodeChars.Add ((byte)0x00);
			}
			Encoding enc = Encoding.Unicode;
			str_return=str_nomal + enc.GetString (unicodeChars.ToArray ());
		} else {
			str_return=_str;
		}
		return str_return;
	}

	static public string Md5Sum(string strToEncrypt){
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

		// Each hash byte becomes two lowercase hex digits; 16 MD5 bytes give 32 chars, so the
		// final PadLeft leaves the string unchanged.
		byte[] hash = md5.ComputeHash(bytes);
		string hashString = string.Empty;
		for (var i = 0; i < hash.Length; i++) {
			hashString += System.Convert.ToString (hash [i], 16).PadLeft (2, '0');
		}
		return hashString.PadLeft (32, '0');
	}

	//日付を変換
	static public System.DateTime JSONObjectToDateTime(JSONObject jObj)
	{
		if (jObj != null) {
			// Quotes are stripped; "null" or the all-zero date text falls back to the device's
			// current time, and any other unparsable text makes DateTime.Parse throw.
			string tmpStr = jObj.ToString().Replace("\"", string.Empty);
			if(tmpStr != "null" && tmpStr != "0000-00-00 00:00:00"){
				return System.DateTime.Parse (tmpStr);
			}
		}
		return DateTime.Now;
	}

    //期間内かを取得
	static public bool IsPeriodInner(System.DateTime start,System.DateTime end)
	{
		System.DateTime now = GlobalData.Get().NowDateTime;
		// Both ends are inclusive; now is taken from GlobalData, not the device clock.
		if (now < start) {
			return false;
		}
		if (now > end) {
			return false;
		}
		return true;
	}

	//期間内かを取得(端末時間)
	static public bool IsPeriodInnerByDevice(System.DateTime start,System.DateTime end)
	{
		System.DateTime now = System.DateTime.Now;
		if (now < start) {
			return false;
		}
		if (now > end) {
			return false;
		}
		return true;
	}

    //期間内かを取得
	static public bool IsPeriodOver(System.DateTime end)
	{
		System.DateTime now = GlobalData.Get().NowDateTime;
		// True only strictly after end; equal to end still counts as inside the period.
		return now > end;
	}
    
    //オブジェクトの複製
	static public T Clone<T>(System.Object obj){
		T clone;
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream();
		try{
			// obj must be serializable for BinaryFormatter; the stream is closed even if
			// serialization or the cast fails.
			bf.Serialize(ms,obj);
			ms.Position = 0;
			clone = (T)bf.Deserialize(ms);			
		}finally{
			ms.Close();
		}
		return clone;
	}
	static public void SetFlag(ref uint baseFlag,uint flag)
	{
		// Replaces every bit, unlike OrFlag.
		baseFlag=flag;
	}
	static public void OrFlag(ref uint baseFlag,uint flag)
	{
		baseFlag = baseFlag | flag;
	}
	static public void ClrFlag(ref uint baseFlag,uint flag)
	{
		// Clears only the given bits: base 0b0110 with flag 0b0100 gives 0b0010.
		uint invFlag = ~flag;
		baseFlag = baseFlag & invFlag;
	}
	static public bool IsFlag(uint baseFlag,uint flag)
	{
		// True if any bit of flag is set, not necessarily all of them.
		return (baseFlag & flag) != 0;
	}

    static public long TicksToSecond(long _ticks)
    {
        // Integer division truncates: 15,000,000 ticks give 1 second.
        return _ticks / TimeSpan.TicksPerSecond;
    }
	static public long SecondToTicks(long _second)
    {
        return _second * TimeSpan.TicksPerSecond;
    }

    // ローカルプッシュ登録(プロト)
    static public void RegistLocalPushAll(int healSecond)
    {
        // 全ての通知を解除
        DeregistLocalPushAll();

        // 通知IDの基準値
        int nId = 10000524;
        // 通知順序の基準値
        int nNotifyNo = 1;

        // Ids 10000524, 10000525 and 10000526 hold the heal, dispatch and login messages; nId and
        // nNotifyNo advance even when a message is skipped, so each kind keeps its id.
        GameStrings gs = GameStrings.GetInstance();

        if (GlobalData.Get().push_switch == 0)
        {
            if (healSecond > 0)
            {
                // 回復通知
                int nMessageHeal = UnityEngine.Random.Range(1, 19); // 返却値はmin以上max未満.
                // Random.Range(1, 19) yields 1 to 18, formatted to two digits, for example
                // HEAL_PUSH_07.
                string messageHeal = gs.GetString("HEAL_PUSH_" + nMessageHeal.ToString("D2"));
                RegistLocalPush(messageHeal, healSecond, nNotifyNo, nId);
            }
            nId++;
            nNotifyNo++;

            // 派遣通知
            DispatchUserNowData.Data dispatchUserNowData = DispatchUserNowData.GetForNearestEndDate();
            // Skipped when no dispatch is found (id 0) or its end date is DateTime.MaxValue.
            if (dispatchUserNowData.id != 0 && dispatchUserNowData.end_date != DateTime.MaxValue)
            {
                // Delay is the remaining time until the dispatch ends, measured from
                // GlobalData.NowDateTime and truncated to whole seconds.
                TimeSpan span = dispatchUserNowData.end_date - GlobalData.Get().NowDateTime;
                string messageDis = gs.GetString("DISPATCH_PUSH_01");
                RegistLocalPush(messageDis, (int)span.TotalSeconds, nNotifyNo, nId);
            }
        }
        nId++;
        nNotifyNo++;

        // ログイン促進通知
        int nMessageLoginPr = UnityEngine.Random.Range(1, 19); // 返却値はmin以上max未満.
        string messageLoginPr = gs.GetString("LOGIN_PUSH_" + nMessageLoginPr.ToString("D2"));
        // Registered whatever push_switch holds, 259200 seconds after the call.
        RegistLocalPush(messageLoginPr, 3 * 86400, nNotifyNo, nId); // 3日
    }

    // ローカルプッシュ解除(プロト)
    static public void DeregistLocalPushAll()
    {
        // 通知IDの基準値
        int nId = 10000524;

        // 1つずつ消す...
        DeregistLocalPush(nId); nId++;
        // Together with the calls around it, cancels exactly the three ids RegistLocalPushAll
        // uses.
        DeregistLocalPush(nId); nId++;
        DeregistLocalPush(nId);
    }

    /// <summary>
    /// Calls sendLocalNotification on the plugin singleton with id, message and delay in seconds;
    /// logs and returns if the class or instance is null.
    /// </summary>
    static private void RegistLocalPush(string message, int second, int num, int id = 10000524){
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.renlevex.pine.PurchasePlugin")) {
			if( unityPlayer == null ) {
				Debug.Log("JavaClass Is NULL");
				return;
			}
			var obj = unityPlayer.CallStatic<AndroidJavaObject>("getInstance", new object[0]);
			if( obj == null ) {
				Debug.Log("AndroidJavaObject Is NULL");
				return;
			}
			obj.Call( "sendLocalNotification", new object[3] {
				id,
				message,
				second} );
		}
	}

    /// <summary>
    /// Cancels one scheduled notification by id through the same plugin singleton.
    /// </summary>
    static private void DeregistLocalPush(int id = 10000524)
    {
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.renlevex.pine.PurchasePlugin"))
		{
			if (unityPlayer == null)
			{
				Debug.Log("JavaClass Is NULL");
				return;
			}
			var obj = unityPlayer.CallStatic<AndroidJavaObject>("getInstance", new object[0]);
			if (obj == null)
			{
				Debug.Log("AndroidJavaObject Is NULL");
				return;
			}
			obj.Call("cancelLocalNotification", new object[1]
										  {
											  id
										  });
		}
    }
}
