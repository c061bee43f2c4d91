namespace TORTADEX.Scripts;

/// <summary>
/// An email and the OTP secret key sent for it, stored as JSON under "otpKey".
/// </summary>
public record Pair<T1, T2>(T1 email, T2 secretKey);
