<?xml version="1.0" encoding="utf-8"?>
<!-- View of a journal (yevmiye defteri): the document's details, then one table row a line of
     every entry and the entry's totals. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:xbrli="http://www.xbrl.org/2003/instance" xmlns:gl-cor="http://www.xbrl.org/int/gl/cor/2006-10-25" xmlns:gl-bus="http://www.xbrl.org/int/gl/bus/2006-10-25" exclude-result-prefixes="xbrli gl-cor gl-bus">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:template match="/xbrli:xbrl">
    <xsl:variable name="info" select="gl-cor:accountingEntries/gl-cor:documentInfo"/>
    <html>
      <head><title>Yevmiye Defteri</title></head>
      <body>
        <h1>Yevmiye Defteri</h1>
        <p>
          <xsl:value-of select="gl-cor:accountingEntries/gl-cor:entityInformation/gl-bus:organizationIdentifiers[1]/gl-bus:organizationIdentifier"/>
          (<xsl:value-of select="xbrli:context/xbrli:entity/xbrli:identifier"/>),
          <xsl:value-of select="$info/gl-cor:periodCoveredStart"/> / <xsl:value-of select="$info/gl-cor:periodCoveredEnd"/>,
          <xsl:value-of select="$info/gl-cor:uniqueID"/>
        </p>
        <p><xsl:value-of select="$info/gl-cor:entriesComment"/></p>
        <table border="1">
          <tr><th>Yevmiye No</th><th>Fiş No</th><th>Tarih</th><th>Satır</th><th>Hesap Kodu</th><th>Hesap Adı</th><th>Alt Hesap</th><th>Açıklama</th><th>Borç</th><th>Alacak</th></tr>
          <xsl:for-each select="gl-cor:accountingEntries/gl-cor:entryHeader">
            <xsl:variable name="header" select="."/>
            <xsl:for-each select="gl-cor:entryDetail">
              <tr>
                <td><xsl:value-of select="$header/gl-cor:entryNumberCounter"/></td>
                <td><xsl:value-of select="$header/gl-cor:entryNumber"/></td>
                <td><xsl:value-of select="$header/gl-cor:enteredDate"/></td>
                <td><xsl:value-of select="gl-cor:lineNumber"/></td>
                <td><xsl:value-of select="gl-cor:account/gl-cor:accountMainID"/></td>
                <td><xsl:value-of select="gl-cor:account/gl-cor:accountMainDescription"/></td>
                <td><xsl:value-of select="gl-cor:account/gl-cor:accountSub/gl-cor:accountSubID"/></td>
                <td><xsl:value-of select="gl-cor:detailComment"/></td>
                <td align="right"><xsl:if test="gl-cor:debitCreditCode = 'D'"><xsl:value-of select="format-number(gl-cor:amount, '#,##0.00')"/></xsl:if></td>
                <td align="right"><xsl:if test="gl-cor:debitCreditCode = 'C'"><xsl:value-of select="format-number(gl-cor:amount, '#,##0.00')"/></xsl:if></td>
              </tr>
            </xsl:for-each>
            <tr>
              <th colspan="8" align="right">Toplam <xsl:value-of select="gl-cor:entryComment"/></th>
              <th align="right"><xsl:value-of select="format-number(gl-bus:totalDebit, '#,##0.00')"/></th>
              <th align="right"><xsl:value-of select="format-number(gl-bus:totalCredit, '#,##0.00')"/></th>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
