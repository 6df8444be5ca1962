<?xml version="1.0" encoding="utf-8"?>
<!-- View of a stamp (berat): a table of what the stamp states about its book part, then its tax
     lines, if it has any. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:xbrli="http://www.xbrl.org/2003/instance" xmlns:gl-cor="http://www.xbrl.org/int/gl/cor/2006-10-25" xmlns:gl-bus="http://www.xbrl.org/int/gl/bus/2006-10-25" xmlns:ds="http://www.w3.org/2000/09/xmldsig#" exclude-result-prefixes="xbrli gl-cor gl-bus ds">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:template match="/xbrli:xbrl">
    <xsl:variable name="info" select="gl-cor:accountingEntries/gl-cor:documentInfo"/>
    <xsl:variable name="segment" select="xbrli:context/xbrli:entity/xbrli:segment"/>
    <html>
      <head><title>Berat</title></head>
      <body>
        <h1>Berat</h1>
        <table border="1">
          <tr><th align="left">Unvan</th><td><xsl:value-of select="gl-cor:accountingEntries/gl-cor:entityInformation/gl-bus:organizationIdentifiers[1]/gl-bus:organizationIdentifier"/></td></tr>
          <tr><th align="left">VKN/TCKN</th><td><xsl:value-of select="xbrli:context/xbrli:entity/xbrli:identifier"/></td></tr>
          <tr><th align="left">Defter</th><td><xsl:value-of select="$info/gl-cor:entriesType"/><xsl:text> </xsl:text><xsl:value-of select="$info/gl-cor:uniqueID"/></td></tr>
          <tr><th align="left">Dönem</th><td><xsl:value-of select="$info/gl-cor:periodCoveredStart"/> / <xsl:value-of select="$info/gl-cor:periodCoveredEnd"/></td></tr>
          <tr><th align="left">Açıklama</th><td><xsl:value-of select="$info/gl-cor:entriesComment"/></td></tr>
          <tr><th align="left">Berat No</th><td><xsl:value-of select="$segment/gl-cor:uniqueID"/></td></tr>
          <tr><th align="left">Kayıt Sayısı</th><td><xsl:value-of select="$segment/gl-bus:numberOfEntries"/></td></tr>
          <tr><th align="left">Boyut (MB)</th><td><xsl:value-of select="$segment/gl-bus:measurableQuantity"/></td></tr>
          <tr><th align="left">Vergi Detayı</th><td><xsl:value-of select="$segment/gl-cor:identifierAuthorityCode"/></td></tr>
          <tr><th align="left">İmza</th><td><xsl:value-of select="ds:SignatureValue | ds:Signature/ds:SignatureValue"/></td></tr>
        </table>
        <xsl:if test="gl-cor:accountingEntries/gl-cor:entryHeader/gl-cor:entryDetail">
          <table border="1">
            <tr><th>Satır</th><th>Hesap Kodu</th><th>Hesap Adı</th><th>B/A</th><th>Tutar</th></tr>
            <xsl:for-each select="gl-cor:accountingEntries/gl-cor:entryHeader/gl-cor:entryDetail">
              <tr>
                <td><xsl:value-of select="gl-cor:lineNumber"/></td>
                <td><xsl:value-of select="gl-cor:account/gl-cor:accountMainID"/></td>
                <td><xsl:value-of select="gl-cor:account/gl-cor:accountMainDescription"/></td>
                <td><xsl:value-of select="gl-cor:debitCreditCode"/></td>
                <td align="right"><xsl:value-of select="format-number(gl-cor:amount, '#,##0.00')"/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:if>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
