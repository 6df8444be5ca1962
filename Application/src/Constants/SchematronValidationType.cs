namespace Briravan.ELedger.Desktop.Application.Constants;

/// <summary>
/// Which schematron stylesheet a document is checked with; the EDEFTER_ names are the same values.
/// </summary>
public enum SchematronValidationType
{
    YEVMIYE,
    YEVMIYE_DS,
    KEBIR,
    KEBIR_DS,
    BERAT,
    BERAT_DS,
    RAPOR,
    RAPOR_DS,
    EDEFTER_YEVMIYE = YEVMIYE,
    EDEFTER_YEVMIYE_DS = YEVMIYE_DS,
    EDEFTER_KEBIR = KEBIR,
    EDEFTER_KEBIR_DS = KEBIR_DS,
    EDEFTER_BERAT = BERAT,
    EDEFTER_BERAT_DS = BERAT_DS,
    EDEFTER_RAPOR = RAPOR,
    EDEFTER_RAPOR_DS = RAPOR_DS
}
