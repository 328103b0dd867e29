/*
 * Checks the request signing of SignatureBuilder against a signature computed here with the
 * framework's HMAC-SHA1, the copy methods of CloudData and TargetData, and the truth test of
 * Nullable. Expected builds the string to sign in its fixed line order and signs it with the key,
 * so each signing test varies only the method, the body digest and the content type.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

// Jobs 26-28: the cloud request signature, copies of cloud and target records, Nullable as a condition.
public class CloudSignatureTests
{
	/// <summary>
	/// Fixed date, path and key keep the expected signature reproducible.
	/// </summary>
	const string Date = "Mon, 06 Jan 2014 10:00:00 GMT", Url = "/targets/abc", Key = "secret";
	/// <summary>
	/// The MD5 digests of an empty input and of "abc", in lowercase hex.
	/// </summary>
	const string EmptyMD5 = "d41d8cd98f00b204e9800998ecf8427e", AbcMD5 = "900150983cd24fb0d6963f7d28e17f72";

	// The string to sign: method, content MD5 (hex), content type, date, url, one per line.
	static string Expected(string method, string md5, string contentType)
	{
		string s = method + "\n" + md5 + "\n" + contentType + "\n" + Date + "\n" + Url;
		return Convert.ToBase64String(HMACSHA1.HashData(Encoding.ASCII.GetBytes(Key), Encoding.ASCII.GetBytes(s)));
	}

	[Fact]
	public void GetIsSignedWithTheEmptyBodyHashAndNoContentType()
	{
		// GET passes a null body yet is signed with the empty-body digest and an empty content
		// type line.
		Assert.Equal(Expected("GET", EmptyMD5, ""), new SignatureBuilder().tmsSignature(null, "GET", Date, Url, Key));
	}

	[Fact]
	public void PostIsSignedWithItsBodyHashAndJsonContentType()
	{
		byte[] body = Encoding.ASCII.GetBytes("abc");
		Assert.Equal(Expected("POST", AbcMD5, "application/json"), new SignatureBuilder().tmsSignature(body, "POST", Date, Url, Key));
	}

	[Fact]
	public void UnknownMethodKeepsTheDefaultHashAndNoContentType()
	{
		// For a method other than GET or POST the body is ignored: the one-byte body still gives
		// the empty-body digest.
		Assert.Equal(Expected("PATCH", EmptyMD5, ""), new SignatureBuilder().tmsSignature(new byte[] { 1 }, "PATCH", Date, Url, Key));
	}

	[Fact]
	public void ContentToMD5GivesLowercaseHex()
	{
		Assert.Equal(AbcMD5, new SignatureBuilder().contentToMD5(Encoding.ASCII.GetBytes("abc")));
	}

	[Fact]
	public void ContentToMD5ThrowsForNull()
	{
		Assert.Throws<ArgumentNullException>(() => new SignatureBuilder().contentToMD5(null));
	}

	[Fact]
	public void Rfc2104HmacMatchesRfc2202Vector()
	{
		// RFC 2202, HMAC-SHA1 test case 2, in base64.
		Assert.Equal("7/zfauXrL6LSdBbV8YTfnCWafHk=", new SignatureBuilder().calculateRFC2104HMAC("Jefe", "what do ya want for nothing?"));
	}

	[Fact]
	public void Rfc2104HmacIsEmptyWhenHashingThrows()
	{
		// A null key makes the hashing throw; the method returns an empty string instead of
		// passing the exception on.
		Assert.Equal("", new SignatureBuilder().calculateRFC2104HMAC(null, "data"));
	}

	[Fact]
	public void CloudDataCopyIsANewRecordWithItsOwnMetadata()
	{
		// The log assert shows that copy itself makes its record without new, so no warning is
		// written.
		CloudData source = ScriptableObject.CreateInstance<CloudData>();
		source.init();
		source.id = 7; source.ftpServer = "ftp"; source.subfolder = "ID1578"; source.metaData = new byte[] { 1, 2, 3 };
		source.supportAndroid = true; source.buildAllPlatforms = true; source.version = 4; source.tempTargetID = "tmp";
		CloudData copy = CloudData.copy(source);
		Assert.NotSame(source, copy);
		Assert.Equal((7, "ftp", "ID1578", true, true, 4, "tmp"), (copy.id, copy.ftpServer, copy.subfolder, copy.supportAndroid, copy.buildAllPlatforms, copy.version, copy.tempTargetID));
		// The metadata array is duplicated: equal contents, a different instance.
		Assert.NotSame(source.metaData, copy.metaData);
		Assert.Equal(source.metaData, copy.metaData);
		Assert.False(World.Logged("CloudData was made with new"));
	}

	[Fact]
	public void CloudDataCopyOfNullIsNull()
	{
		Assert.Null(CloudData.copy(null));
	}

	[Fact]
	public void CloudDataCopySharesEmptyMetadata()
	{
		CloudData source = ScriptableObject.CreateInstance<CloudData>();
		source.metaData = new byte[0];
		// An empty metadata array is passed on as the same instance, while TargetData.copy turns
		// it into null.
		Assert.Same(source.metaData, CloudData.copy(source).metaData);
	}

	[Fact]
	public void TargetDataCopyIsANewRecordWithItsOwnMetadata()
	{
		TargetData source = ScriptableObject.CreateInstance<TargetData>();
		source.init();
		source.id = "t1"; source.name = "Castle"; source.width = 2.5f; source.trackingQuality = 5; source.fileExtention = "jpg";
		source.curCloudBundle = 3; source.isCreated = true; source.metaData = new byte[] { 9, 8 };
		TargetData copy = TargetData.copy(source);
		Assert.NotSame(source, copy);
		Assert.Equal(("t1", "Castle", 2.5f, 5, "jpg", 3, true), (copy.id, copy.name, copy.width, copy.trackingQuality, copy.fileExtention, copy.curCloudBundle, copy.isCreated));
		Assert.NotSame(source.metaData, copy.metaData);
		Assert.Equal(source.metaData, copy.metaData);
		Assert.False(World.Logged("TargetData was made with new"));
	}

	[Fact]
	public void TargetDataCopyOfNullIsNull()
	{
		Assert.Null(TargetData.copy(null));
	}

	[Fact]
	public void TargetDataCopyTurnsEmptyMetadataIntoNull()
	{
		TargetData source = ScriptableObject.CreateInstance<TargetData>();
		source.metaData = new byte[0];
		Assert.Null(TargetData.copy(source).metaData);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void NullableIsTrueOnlyForAnInstance(bool instance)
	{
		// Nullable converts to bool in the if: true for an instance, false for null.
		Nullable n = instance ? new Nullable() : null;
		bool taken = false;
		if (n)
			taken = true;
		Assert.Equal(instance, taken);
	}
}
