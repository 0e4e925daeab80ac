/*
 * Wire formats for the game server, serialized by public field name, so renaming a field changes
 * its JSON key. Request and payment values all travel as strings. A response wraps STATUS, CODE
 * and RESDATA, whose rank lists, own rank and gifts are what ApiManager caches, and whose error
 * field also carries local failures from ApiManager.Request.
 */
using System;
using System.Collections.Generic;

namespace Messages
{
	[Serializable]
	public class RequestData
	{
		public string muid;
		public string nation;
		public string platform;
		public string userkey;
		public string nickname;
		public string todayscore;
		public string tankskin;
		public string userdata;
	}

	[Serializable]
	public class PaymentData
	{
		public string user_uid;
		public string product_uid;
		public string market_div;
		public string market_payno;
		public string market_orderno;
		public string market_productid;
		public string service_userid;
		public string platform;
		public string price;
		public string currency;
		public string pay_data;
	}

	[Serializable]
	public class ResponseData
	{
		public bool STATUS;
		public int CODE;
		public RESDATA RESDATA;
	}

	[Serializable]
	public class RESDATA
	{
		public string muid;
		public string error;
		public List<RANKITEM> USERRANK;
		public List<RANKITEM> USERLOCALRANK;
		public MYRANK MYRANK;
		public List<GIFTITEM> gift;
	}

	[Serializable]
	public class RANKITEM
	{
		public string nickname;
		public string nation;
		public int score;
		public string tank;
	}

	[Serializable]
	public class MYRANK
	{
		public int myranklocalscore;
		public int myrankscore;
	}

	[Serializable]
	public class GIFTITEM
	{
		public string name;
		public int count;
	}

	[Serializable]
	public class FCMData
	{
		public string type;
		public string value;
	}
}
