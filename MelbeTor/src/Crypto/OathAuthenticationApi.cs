using System;
using System.Security.Cryptography;

namespace MelbeTor.Crypto;

/// <summary>
/// OTP and OCRA code generation over HMAC-SHA1/256/512.
/// </summary>
public class OathAuthenticationApi
{
    // 10 ^ digits
    private static readonly long[] DIGITS_POWER = { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000,
        1000000000, 10000000000L, 100000000000L, 1000000000000L };
    	
    /// <summary>
    /// Used only by the OtpSha overload of hmac_algorithm; the string overload selects the same
    /// three algorithms by name.
    /// </summary>
    public enum OtpSha
    {
	    Sha1,
	    Sha256,
	    Sha512
    }

    // 0 2 4 6 8 1 3 5 7 9
    private static readonly int[] DoubleDigits = { 0, 2, 4, 6, 8, 1, 3, 5, 7, 9 };

    /// <summary>
    /// Calculates the checksum using the credit card algorithm.
    /// This algorithm has the advantage that it allows the
    /// detection of any single—digit error, as well as most
    /// transpositions of adjacent digits.
    /// </summary>
    /// <param name="num">The number to calculate the checksum for</param>
    /// <param name="digits">Number of significant places in the number</param>
    /// <returns>The checksum of the number</returns>
    public static Int32 CalcChecksum(Int64 num, Int32 digits) {
        // Digits are read from the right, and the rightmost digit is doubled first. For 1234 with
        // 4 digits: 8+3+4+1 = 16, and 10 - 6 gives 4.
        Boolean doubleDigit = true;
        int total = 0;
        // Only the lowest `digits` digits are read. Leading zeros count as digits.
        while (0 < digits--) {
            int digit = (int) (num % 10);
            num /= 10;
            if (doubleDigit) {
                digit = DoubleDigits[digit];
            }
            total += digit;
            doubleDigit = !doubleDigit;
        }
        var result = total % 10;
        // A total that is a multiple of 10 gives 0, not 10.
        if (result > 0) {
            result = 10 - result;
        }
        return result;
    }


    /// <summary>
    /// An unknown enum value returns null. Any failure is rethrown as a plain Exception that
    /// carries only the original message.
    /// </summary>
    private static byte[] hmac_algorithm(OtpSha sha, byte[] keyBytes, byte[] text)
    {
    	try
    	{
	    switch(sha)
	    {
		    case OtpSha.Sha1:
		    {
			    using var hmac = new HMACSHA1(keyBytes);
			    return hmac.ComputeHash(text);
		    }
		    case OtpSha.Sha256:
		    {
			    using var hmac = new HMACSHA256(keyBytes);
			    return hmac.ComputeHash(text);
		    }
		    case OtpSha.Sha512:
		    {
			    using var hmac = new HMACSHA512(keyBytes);
			    return hmac.ComputeHash(text);
		    }
		    default:
			return null;
	    }
    	}
    	catch(Exception e)
    	{
	    throw new Exception("Cryptographic exception found (HMAC)\n\r" + e.Message);
    	}
    }

    /// <summary>
    /// The names must match exactly, including case. Any other name returns null, and the callers
    /// index the result directly, so this surfaces as a NullReferenceException there.
    /// </summary>
    private static byte[] hmac_algorithm(string crypto, byte[] keyBytes, byte[] text)
    {
    	try
    	{
	    if(crypto == "HmacSHA1")
	    {
		    using var hmac = new HMACSHA1(keyBytes);
		    return hmac.ComputeHash(text);
	    }
	    
	    if(crypto == "HmacSHA256")
	    {
		    using var hmac = new HMACSHA256(keyBytes);
		    return hmac.ComputeHash(text);
	    }
	    
	    if(crypto == "HmacSHA512")
	    {
		    using var hmac = new HMACSHA512(keyBytes);
		    return hmac.ComputeHash(text);
	    }
	    
	    return null;
    	}
    	catch(Exception e)
    	{
	    throw new Exception("Cryptographic exception found (HMAC)\n\r" + e.Message);
    	}
    }

	public string GenerateOtp(string crypto, string key, string eventMovingFactor, string timeMovingFactor, string question1, string question2, string password, string sessionInformation, string timeStamp, string pin, int codeDigits)
	{
		// All inputs are joined as hex text in this fixed order before decoding. Empty inputs
		// contribute nothing.
		var msg = Util.HexToByte(eventMovingFactor + timeMovingFactor + question1 + question2 + password + sessionInformation + timeStamp + pin);
		var k = Util.HexToByte(key);
		var hash = hmac_algorithm(crypto, k, msg);
		
		// The low 4 bits of the last byte pick an offset from 0 to 15. offset+3 is at most 18,
		// which still fits a 20-byte SHA-1 hash.
		var offset = hash[hash.Length - 1] & 0xf;

		// The top bit is masked so the 31-bit value is never negative.
		var binary = ((hash[offset] & 0x7f) << 24) |
					 ((hash[offset + 1] & 0xff) << 16) |
					 ((hash[offset + 2] & 0xff) << 8) |
					 (hash[offset + 3] & 0xff);

		// codeDigits indexes DIGITS_POWER and must be 0 to 12. With 6 digits, 1284755224 becomes
		// 755224.
		var otp = (int)(binary % DIGITS_POWER[codeDigits]);
		
		// Leading zeros are kept, e.g. 42 with 6 digits gives "000042".
		return otp.ToString().PadLeft(codeDigits, '0');
	}

	/// <summary>
	/// Tries eventIteration event counters for each of timeIteration time counters, comparing only
	/// otp1. With 3 and 2, up to 6 codes are computed. On a match both ref counters hold the
	/// matching values. On a miss they end advanced by eventIteration and timeIteration. If either
	/// iteration count is 0 or less, the method returns false and the counters are untouched.
	/// </summary>
	public bool Authenticate(string crypto, string key, string eventMovingFactor, string timeMovingFactor, string question1, string question2, string password, string sessionInformation, string timeStamp, string pin, int codeDigits, string otp1, string otp2, ref string eventCounter, ref string timeCounter, long eventIteration, long timeIteration)
	{
		var verified = false;
		var firstEventCounter = eventCounter;
		var eventCount = eventIteration;

		if (eventIteration > 0 && timeIteration > 0)
			while (timeIteration-- > 0 && !verified)
			{
				// Reset for each time step, so every time counter checks the same window of event
				// counters.
				eventCounter = firstEventCounter;
				eventIteration = eventCount;
				while (eventIteration-- > 0 && !verified)
					if (GenerateOtp(crypto, key, eventCounter, timeCounter, question1, question2, password, sessionInformation, timeStamp, pin, codeDigits).Equals(otp1))
						verified = true;
					else
						eventCounter = NextCounter(eventCounter);
				if (!verified)
					timeCounter = NextCounter(timeCounter);
			}

		return verified;
	}

	/// <summary>
	/// The hex counter after this one, of the same width; an empty counter stays empty
	/// </summary>
	private static string NextCounter(string counter)
	{
		// The width grows past the original on carry, e.g. "FF" becomes "100", while "00FF"
		// becomes "0100".
		return string.IsNullOrEmpty(counter) ? counter : (Convert.ToUInt64(counter, 16) + 1).ToString("X").PadLeft(counter.Length, '0');
	}

	/// <summary>
	/// Returns a new array, leaving the input unchanged. BitConverter uses host byte order, so on
	/// little-endian hosts this puts the most significant byte first.
	/// </summary>
	static byte[] Reverse(byte[] data)
    	{
        var len = data.Length;
        var buffer = new byte[len];

        for (var i = 0; i < len; i++)
        {
            buffer[len - 1 - i] = data[i];
        }

        return buffer;
    }

	/**
     * Generates an HOTP value for the given
     * set of parameters.
     *
     * @param secretKey       the shared secret
     * @param counter         the counter that moves on a per uses basis.
     * @param addChecksum     a flag that indicates if a checksum digit
     *                        should be appended to the OTP.
     * @param codeDigits      the number of digits in the OTP,
     *                        not including the checksum, if any.
     * @return                a numeric String in base 10 that includes
     *                        {@link codeDigits} digits plus the optional checksum
     *                        digit if requested.
     */
    public string Hotp(byte[] secretKey, long counter, bool addChecksum, int codeDigits, string hmac = "HmacSHA1")
    {
        var digits = addChecksum ? (codeDigits + 1) : codeDigits;
        // The counter is hashed as 8 bytes, most significant first on little-endian hosts.
        var cnt = Reverse(BitConverter.GetBytes(counter));
        var hash = hmac_algorithm(hmac, secretKey, cnt);
        var offset = hash[hash.Length - 1] & 0xf;
        var binary = ((hash[offset] & 0x7f) << 24)
        					| ((hash[offset + 1] & 0xff) << 16)
        					| ((hash[offset + 2] & 0xff) << 8)
        					| (hash[offset + 3] & 0xff);
        // The checksum covers only the truncated code. With 6 digits and a checksum, the result
        // has 7 characters.
        var otp = binary % DIGITS_POWER[codeDigits];
        if (addChecksum)
        {
            otp = (otp * 10) + CalcChecksum(otp, codeDigits);
        }
        var result = otp.ToString();
        return result.PadLeft(digits, '0');
    }

	/**
     * Generates an HOTP value for the given
     * set of parameters.
     *
     * @param secretKey       the shared secret
     * @param eventCounter    the event counter that moves on a per uses basis.
     * @param timeCounter     the previously rounded time counter.
     * @param addChecksum     a flag that indicates if a checksum digit
     *                        should be appended to the OTP.
     * @param codeDigits      the number of digits in the OTP,
     *                        not including the checksum, if any.
     * @return                a numeric String in base 10 that includes
     *                        {@link codeDigits} digits from the
     *                        original hash, when {@link addChecksum} is false.
     *                        Otherwise, the returned value will include the
     *                        returned value with a the checksum digit
     *                        appended.
     */
    public string  Hotp(byte[] secretKey, Int64 eventCounter, Int64 timeCounter, Boolean addChecksum, Int32 codeDigits)
    {        
    	// Always HMAC-SHA1. The message is the 8-byte event counter followed by the 8-byte time
    	// counter, 16 bytes in all.
    	using var hmac = new HMACSHA1(secretKey);
        var digits = addChecksum ? (codeDigits + 1) : codeDigits;
        var eCnt = Reverse(BitConverter.GetBytes(eventCounter));
	var tCnt = Reverse(BitConverter.GetBytes(timeCounter));
	var cnt = new byte[eCnt.Length+tCnt.Length];
	for (var i = 0; i < eCnt.Length; i++)
        {
            cnt[i] = eCnt[i];
        }
        for (var i = 0; i < tCnt.Length; i++)
        {
            cnt[i+eCnt.Length] = tCnt[i];
        }

        var hash = hmac.ComputeHash(cnt);
        var offset = hash[hash.Length - 1] & 0xf;
        long binary = ((hash[offset] & 0x7f) << 24)
        					| ((hash[offset + 1] & 0xff) << 16)
        					| ((hash[offset + 2] & 0xff) << 8)
        					| (hash[offset + 3] & 0xff);   	

        var otp = binary % DIGITS_POWER[codeDigits];
        if (addChecksum)
        {
            otp = (otp * 10) + CalcChecksum(otp, codeDigits);
        }
        var result = otp.ToString();
        return result.PadLeft(digits, '0');
    }

    /**
     * Generates an HOTP value for the given
     * set of parameters.
     *
     * @param secretKey       the shared secret
     * @param counter         the counter that moves on a per uses basis.
     * @param pin             the PIN, hashed with SHA-1 before use
     * @param addChecksum     a flag that indicates if a checksum digit
     *                        should be appended to the OTP.
     * @param codeDigits      the number of digits in the OTP,
     *                        not including the checksum, if any.
     * @return                a numeric String in base 10 that includes
     *                        {@link codeDigits} digits plus the optional checksum
     *                        digit if requested.
     */
    public string Hotp(byte[] secretKey, Int64 counter, String pin, Boolean addChecksum, Int32 codeDigits)
    {
        using var hmac = new HMACSHA1(secretKey);
        // The message is the counter followed by the SHA-1 of the ASCII PIN, 8 + 20 = 28 bytes. In
        // ASCII, non-ASCII characters become '?'.
        using var sha1 = new SHA1Managed();
        var digits = addChecksum ? (codeDigits + 1) : codeDigits;
        var cnt = Reverse(BitConverter.GetBytes(counter));
        var pinHash = sha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes(pin));
        var msg = new byte[cnt.Length + sha1.HashSize / 8];
        cnt.CopyTo(msg, 0);
        pinHash.CopyTo(msg, cnt.Length);            	
        var hash = hmac.ComputeHash(msg);            
        var offset = hash[hash.Length - 1] & 0xf;
        long binary = ((hash[offset] & 0x7f) << 24)
        					| ((hash[offset + 1] & 0xff) << 16)
        					| ((hash[offset + 2] & 0xff) << 8)
        					| (hash[offset + 3] & 0xff);
        var otp = binary % DIGITS_POWER[codeDigits];
        if (addChecksum)
        {
            otp = (otp * 10) + CalcChecksum(otp, codeDigits);
        }
        var result = otp.ToString();
        return result.PadLeft(digits, '0');
    }
    
    /**
     * Generates an HOTP value for the given
     * set of parameters.
     *
     * @param secretKey       the shared secret
     * @param counter         the counter that moves on a per uses basis.
     * @param challenge1      challenge 1
     * @param challenge2      challenge 2
     * @param addChecksum     a flag that indicates if a checksum digit
     *                        should be appended to the OTP.
     * @param codeDigits      the number of digits in the OTP,
     *                        not including the checksum, if any.
     * @return                a numeric String in base 10 that includes
     *                        {@link codeDigits} digits plus the optional checksum
     *                        digit if requested.
     */
    public string Hotp(byte[] secretKey, Int64 counter, String challenge1, String challenge2, Boolean addChecksum, Int32 codeDigits)
    {
        // The order here is challenge1, challenge2, then counter, unlike the PIN overload, where
        // the counter comes first.
        using var hmac = new HMACSHA1(secretKey);
        var digits = addChecksum ? (codeDigits + 1) : codeDigits;
        var cnt = Reverse(BitConverter.GetBytes(counter));
        var ch1 = System.Text.Encoding.ASCII.GetBytes(challenge1);
        var ch2 = System.Text.Encoding.ASCII.GetBytes(challenge2);
        var msg = new byte[cnt.Length + ch1.Length+ch2.Length];
        for (var i = 0; i < ch1.Length; i++)
              {
                  msg[i] = ch1[i];
              }
              for (var i = 0; i < ch2.Length; i++)
              {
                  msg[i+ch1.Length] = ch2[i];
              }
        for (var i = 0; i < cnt.Length; i++)
              {
                  msg[i+ch1.Length+ch2.Length] = cnt[i];
              }
        var hash = hmac.ComputeHash(msg);            
        var offset = hash[hash.Length - 1] & 0xf;
        long binary = ((hash[offset] & 0x7f) << 24)
        					| ((hash[offset + 1] & 0xff) << 16)
        					| ((hash[offset + 2] & 0xff) << 8)
        					| (hash[offset + 3] & 0xff);
        var otp = binary % DIGITS_POWER[codeDigits];
        if (addChecksum)
        {
            otp = (otp * 10) + CalcChecksum(otp, codeDigits);
        }
        var result = otp.ToString();
        return result.PadLeft(digits, '0');
    }
        
    /**
     * Generates an HOTP value for the given
     * set of parameters.
     *
     * @param secretKey       the shared secret
     * @param eventCounter    the event counter that moves on a per uses basis.
     * @param timeCounter     the previously rounded time counter.
     * @param challenge1      challenge 1
     * @param challenge2      challenge 2
     * @param addChecksum     a flag that indicates if a checksum digit
     *                        should be appended to the OTP.
     * @param codeDigits      the number of digits in the OTP,
     *                        not including the checksum, if any.
     * @return                a numeric String in base 10 that includes
     *                        {@link codeDigits} digits from the
     *                        original hash, when {@link addChecksum} is false.
     *                        Otherwise, the returned value will include the
     *                        returned value with a the checksum digit
     *                        appended.
     */
    public string  Hotp(byte[] secretKey, Int64 eventCounter, Int64 timeCounter, String challenge1, String challenge2, Boolean addChecksum, Int32 codeDigits)
    {        
        // The order is challenge1, challenge2, event counter, time counter.
        using var hmac = new HMACSHA1(secretKey);
        var digits = addChecksum ? (codeDigits + 1) : codeDigits;
        var eCnt = Reverse(BitConverter.GetBytes(eventCounter));
        var tCnt = Reverse(BitConverter.GetBytes(timeCounter));
        var ch1 = System.Text.Encoding.ASCII.GetBytes(challenge1);
        var ch2 = System.Text.Encoding.ASCII.GetBytes(challenge2);
        var cnt = new byte[eCnt.Length+tCnt.Length+ch1.Length+ch2.Length];
        for (var i = 0; i < ch1.Length; i++)
        {
            cnt[i] = ch1[i];
        }
        for (var i = 0; i < ch2.Length; i++)
        {
            cnt[i+ch1.Length] = ch2[i];
        }
        for (var i = 0; i < eCnt.Length; i++)
        {
            cnt[i+ch1.Length+ch2.Length] = eCnt[i];
        }
        for (var i = 0; i < tCnt.Length; i++)
        {
            cnt[i+ch1.Length+ch2.Length+eCnt.Length] = tCnt[i];
        }

        var hash = hmac.ComputeHash(cnt);
        var offset = hash[hash.Length - 1] & 0xf;
        long binary = ((hash[offset] & 0x7f) << 24)
        					| ((hash[offset + 1] & 0xff) << 16)
        					| ((hash[offset + 2] & 0xff) << 8)
        					| (hash[offset + 3] & 0xff);

        var otp = binary % DIGITS_POWER[codeDigits];
        if (addChecksum)
        {
            otp = (otp * 10) + CalcChecksum(otp, codeDigits);
        }
        var result = otp.ToString();
        return result.PadLeft(digits, '0');
    }
    
      /**
     * Generates an HOTP value for the given
     * set of parameters.
     *
     * @param secretKey       the shared secret
     * @param eventCounter    the event counter that moves on a per uses basis.
     * @param timeCounter     the previously rounded time counter.
     * @param pin             the PIN, hashed with SHA-1 before use
     * @param addChecksum     a flag that indicates if a checksum digit
     *                        should be appended to the OTP.
     * @param codeDigits      the number of digits in the OTP,
     *                        not including the checksum, if any.
     * @return                a numeric String in base 10 that includes
     *                        {@link codeDigits} digits from the
     *                        original hash, when {@link addChecksum} is false.
     *                        Otherwise, the returned value will include the
     *                        returned value with a the checksum digit
     *                        appended.
     */
    public string Hotp(byte[] secretKey, Int64 eventCounter, Int64 timeCounter, String pin, Boolean addChecksum, Int32 codeDigits)
    {        
        // The order is event counter, PIN hash, time counter: 8 + 20 + 8 = 36 bytes.
        using var hmac = new HMACSHA1(secretKey);
        using var sha1 = new SHA1Managed();
        var digits = addChecksum ? (codeDigits + 1) : codeDigits;
        var eCnt = Reverse(BitConverter.GetBytes(eventCounter));
	var pinHash = sha1.ComputeHash(System.Text.Encoding.ASCII.GetBytes(pin));
	var tCnt = Reverse(BitConverter.GetBytes(timeCounter));
	var msg = new byte[eCnt.Length+pinHash.Length+tCnt.Length];
        for (var i = 0; i < eCnt.Length; i++)
        {
            msg[i] = eCnt[i];
        }
        for (var i = 0; i < pinHash.Length; i++)
        {
            msg[i+eCnt.Length] = pinHash[i];
        }
        for (var i = 0; i < tCnt.Length; i++)
        {
            msg[i+eCnt.Length+pinHash.Length] = tCnt[i];
        }

        var hash = hmac.ComputeHash(msg);
        var offset = hash[hash.Length - 1] & 0xf;
        long binary = ((hash[offset] & 0x7f) << 24)
					 | ((hash[offset + 1] & 0xff) << 16)
					 | ((hash[offset + 2] & 0xff) << 8)
					 | (hash[offset + 3] & 0xff);

        var otp = binary % DIGITS_POWER[codeDigits];
        if (addChecksum)
        {
            otp = (otp * 10) + CalcChecksum(otp, codeDigits);
        }
        
        var result = otp.ToString();
                
        return result.PadLeft(digits, '0');
    }

	/// <summary>
	/// Computes an OCRA challenge response for the given suite and inputs
	/// </summary>
	public string GenerateOcra(string ocraSuite, string key, string counter, string question, string password, string sessionInformation, string timeStamp)
	{
		// The hash name, truncation and input fields are all parsed from the suite string. If no
		// hash name is found, crypto stays empty.
		string crypto = string.Empty;
		var cryptoLength = ocraSuite.Length;
		var counterLength = 0;
		var questionLength = 0;
		var passwordLength = 0;
		var sessionLength = 0;
		var timeLength = 0;

		// Calculate lengths 
		if ((ocraSuite.ToLower()).IndexOf("sha1", StringComparison.Ordinal) > 1)
			crypto = "HmacSHA1";

		// Matches at index 0 or 1 are ignored. When several names match, the last one checked
		// wins.
		if ((ocraSuite.ToLower()).IndexOf("sha256", StringComparison.Ordinal) > 1)
			crypto = "HmacSHA256";

		if ((ocraSuite.ToLower()).IndexOf("sha512", StringComparison.Ordinal) > 1)
			crypto = "HmacSHA512";
		
		// Truncation
		var trunc = ocraSuite.IndexOf(":", StringComparison.Ordinal) + 1;
		// The truncation is the number after the last '-' in the second colon-separated field.
		// "OCRA-1:HOTP-SHA1-6:QN08" gives 6. A suite with fewer than two colons throws here.
		var index = ocraSuite.IndexOf(":", trunc, StringComparison.Ordinal);
		var tr = ocraSuite.Substring(trunc, index - trunc);
		var truncation = Convert.ToInt32(tr.Substring(tr.LastIndexOf("-", StringComparison.Ordinal) + 1, tr.Length - tr.LastIndexOf("-", StringComparison.Ordinal) - 1));

		if ((ocraSuite.ToLower()).IndexOf(":c", StringComparison.Ordinal) > 1)
			counterLength = 8;

		if ((ocraSuite.ToLower()).IndexOf(":q", StringComparison.Ordinal) > 1 || (ocraSuite.ToLower()).IndexOf("-q", StringComparison.Ordinal) > 1)
			questionLength = 128;

		if ((ocraSuite.ToLower()).IndexOf(":p", StringComparison.Ordinal) > 1 || (ocraSuite.ToLower()).IndexOf("-p", StringComparison.Ordinal) > 1)
			passwordLength = 20;

		// The "-s" search starts at the second colon so that the "-sha" in the crypto field does
		// not count as a session field.
		if ((ocraSuite.ToLower()).IndexOf(":s", StringComparison.Ordinal) > 1 || (ocraSuite.ToLower()).IndexOf("-s", ocraSuite.IndexOf(":", ocraSuite.IndexOf(":", StringComparison.Ordinal) + 1, StringComparison.Ordinal), StringComparison.Ordinal) > 1)
			sessionLength = 64;

		if ((ocraSuite.ToLower()).IndexOf(":t", StringComparison.Ordinal) > 1 || (ocraSuite.ToLower()).IndexOf("-t", StringComparison.Ordinal) > 1)
			timeLength = 8;

		// Layout: suite bytes, one zero byte, then fixed-width fields for counter (8), question
		// (128), password (20), session (64) and time (8). Absent or short fields stay zero.
		var msg = new byte[cryptoLength + counterLength + questionLength + passwordLength + sessionLength + timeLength + 1];
		var tmp = System.Text.Encoding.Default.GetBytes(ocraSuite);

		// msg = ocraSuite
		for (var i = 0; i < tmp.Length; i++)
		{
			msg[i] = tmp[i];
		}

		// counter.Length > 0
		if (counter.Length > 0)
		{
			tmp = Util.HexToByte(counter);

			// A 9-byte counter loses its first byte. Shorter counters are right-aligned in the
			// 8-byte slot, e.g. 2 bytes land in the last 2 positions.
			if (tmp.Length == 9)
			{
				for (var i = 0; i < 8 && i < tmp.Length; i++)
				{
					msg[i + cryptoLength + 1] = tmp[i + 1];
				}
			}
			else
			{
				for (var i = 0; i < 8 && i < tmp.Length; i++)
				{
					msg[i + 8 - tmp.Length + cryptoLength + 1] = tmp[i];
				}
			}
		}

		// question.Length > 0
		if (question.Length > 0)
		{
			tmp = System.Text.Encoding.Default.GetBytes(question);

			// The question is left-aligned, cut at 128 bytes and zero-padded.
			for (var i = 0; i < 128 && i < tmp.Length; i++)
			{
				msg[i + cryptoLength + 1 + counterLength] = tmp[i];
			}
		}

		// password.Length > 0
		if (password.Length > 0)
		{
			tmp = Util.HexToByte(password);

			// A 21-byte password loses its first byte. Unlike the counter, the password is
			// left-aligned.
			if (tmp.Length == 21)
			{
				for (var i = 0; i < 20 && i < tmp.Length; i++)
				{
					msg[i + cryptoLength + 1 + counterLength + questionLength] = tmp[i + 1];
				}
			}
			else
			{
				for (var i = 0; i < 20 && i < tmp.Length; i++)
				{
					msg[i + cryptoLength + 1 + counterLength + questionLength] = tmp[i];
				}
			}
		}

		// session.Length > 0
		if (sessionInformation.Length > 0)
		{
			tmp = System.Text.Encoding.Default.GetBytes(sessionInformation);

			for (var i = 0; i < 64 && i < tmp.Length; i++)
			{
				msg[i + cryptoLength + 1 + counterLength + questionLength + passwordLength] = tmp[i];
			}
		}

		// time.Length > 0
		if (timeStamp.Length > 0)
		{
			// The timestamp is a decimal string, converted to hex and then right-aligned in 8
			// bytes like the counter.
			tmp = Util.HexToByte(Util.DecToHex(timeStamp));

			if (tmp.Length == 9)
			{
				for (var i = 0; i < 8 && i < tmp.Length; i++)
				{
					msg[i + cryptoLength + 1 + counterLength + questionLength + passwordLength + sessionLength] = tmp[i + 1];
				}
			}
			else
			{
				for (var i = 0; i < 8 && i < tmp.Length; i++)
				{
					msg[i + 8 - tmp.Length + cryptoLength + 1 + counterLength + questionLength + passwordLength + sessionLength] = tmp[i];
				}
			}
		}

		// Remove sign bit
		tmp = Util.HexToByte(key);

		byte[] hash;
		// Only one leading zero byte is dropped, and any key whose first byte is zero loses it.
		if (tmp[0] == 0)
		{
			var tmp2 = new byte[tmp.Length - 1];

			for (var i = 0; i < tmp2.Length; i++)
			{
				tmp2[i] = tmp[i + 1];
			}

			hash = hmac_algorithm(crypto, tmp2, msg);
		}
		else
		{
			hash = hmac_algorithm(crypto, tmp, msg);
		}

		// put selected bytes into result int
		var offset = hash[hash.Length - 1] & 0xf;

		var binary = ((hash[offset] & 0x7f) << 24)
					 | ((hash[offset + 1] & 0xff) << 16)
					 | ((hash[offset + 2] & 0xff) << 8)
					 | (hash[offset + 3] & 0xff);

		// Truncation indexes DIGITS_POWER, so it must be 0 to 12.
		var otp = (int)(binary % DIGITS_POWER[truncation]);
		var result = otp.ToString();

		while (result.Length < truncation)
		{
			result = "0" + result;
		}

		return result;
	}
}
