/*
 * Signs and posts DynamoDB PutItem or GetItem calls. SendWWWRequest builds the SigV4 canonical
 * request and string to sign, derives the signing key by chained HMAC-SHA256, and runs a coroutine
 * through Job that waits for the WWW to finish and then hands it to the callback. The singleton
 * reads its settings once, when Instance() first builds it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace DDBHelper
{
	public enum DBOperation { PUT, GET }

	/// <summary>
	/// Posts DynamoDB JSON API requests, signed with AWS Signature Version 4, to the endpoint in
	/// DYNAMO_ENDPOINT with the key, secret and region in DYNAMO_ACCESS_KEY, DYNAMO_SECRET_KEY and
	/// DYNAMO_REGION.
	/// </summary>
	public class DynamoDBHTTP
	{
		private static DynamoDBHTTP instance;

		private readonly string endpoint = Setting("DYNAMO_ENDPOINT", "http://127.0.0.1:4567/");
		private readonly string accessKey = Setting("DYNAMO_ACCESS_KEY", "local");
		private readonly string secretKey = Setting("DYNAMO_SECRET_KEY", "local");
		private readonly string region = Setting("DYNAMO_REGION", "us-east-1");

		public static DynamoDBHTTP Instance()
		{
			if (instance == null)
				instance = new DynamoDBHTTP();
			return instance;
		}

		private static string Setting(string name, string fallback)
		{
			return Environment.GetEnvironmentVariable(name) ?? fallback;
		}

		public void SendWWWRequest(DBOperation operation, string payload, Action<WWW> callback)
		{
			string target = "DynamoDB_20120810." + (operation == DBOperation.PUT ? "PutItem" : "GetItem");
			// Basic ISO 8601 in UTC; its first eight characters are the date used in the scope and
			// in the key derivation.
			string amzDate = DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ");
			string scope = amzDate.Substring(0, 8) + "/" + region + "/dynamodb/aws4_request";
			string signedHeaders = "content-type;host;x-amz-date;x-amz-target";
			// Lower-cased, sorted headers, each newline-terminated, then a blank line, the signed
			// header list and the hex SHA-256 of the body; these must match the headers actually
			// sent, with host taken from the endpoint's Authority, which keeps a non-default port.
			string canonical = string.Format("POST\n/\n\ncontent-type:application/x-amz-json-1.0\nhost:{0}\nx-amz-date:{1}\nx-amz-target:{2}\n\n{3}\n{4}",
				new Uri(endpoint).Authority, amzDate, target, signedHeaders, Hex(SHA256.HashData(Encoding.UTF8.GetBytes(payload))));
			string toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));

			byte[] key = Encoding.UTF8.GetBytes("AWS4" + secretKey);
			// The last round HMACs the string to sign with the derived key, so key ends up holding
			// the signature itself.
			foreach (string part in new string[] { amzDate.Substring(0, 8), region, "dynamodb", "aws4_request", toSign })
				key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));

			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers["Content-Type"] = "application/x-amz-json-1.0";
			headers["X-Amz-Date"] = amzDate;
			headers["X-Amz-Target"] = target;
			headers["Authorization"] = string.Format("AWS4-HMAC-SHA256 Credential={0}/{1}, SignedHeaders={2}, Signature={3}", accessKey, scope, signedHeaders, Hex(key));

			new Job(Send(new WWW(endpoint, Encoding.UTF8.GetBytes(payload), headers), callback), true);
		}

		private IEnumerator Send(WWW www, Action<WWW> callback)
		{
			yield return www;
			callback(www);
		}

		private static string Hex(byte[] bytes)
		{
			// SigV4 wants lowercase hex, and Convert.ToHexString gives uppercase.
			return Convert.ToHexString(bytes).ToLowerInvariant();
		}
	}
}
