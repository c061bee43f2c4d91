namespace TORTADEX;

/// <summary>
/// What ReceiptPadala shows of a padala: the amount sent and the PDL number it went to.
/// </summary>
public record receiptData(string amount, string referenceNo);
