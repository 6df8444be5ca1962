<?xml version="1.0" encoding="utf-8"?>
<!-- View of a ledger (büyük defter): the document's details, then for every account entry a
     heading row, one table row a line, and the entry's totals. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:xbrli="http://www.xbrl.org/2003/instance" xmlns:gl-cor="http://www.xbrl.org/int/gl/cor/2006-10-25" xmlns:gl-bus="http://www.xbrl.org/int/gl/bus/2006-10-25" exclude-result-prefixes="xbrli gl-cor gl-bus">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:template match="/xbrli:xbrl">
    <xsl:variable name="info" select="gl-cor:accountingEntries/gl-cor:documentInfo"/>
    <html>
      <head><title>Büyük Defter</title></head>
      <body>
        <h1>Büyük Defter</h1>
        <p>
          <xsl:value-of select="gl-cor:accountingEntries/gl-cor:entityInformation/gl-bus:organizationIdentifiers[1]/gl-bus:organizationIdentifier"/>
          (<xsl:value-of select="xbrli:context/xbrli:entity/xbrli:identifier"/>),
          <xsl:value-of select="$info/gl-cor:periodCoveredStart"/> / <xsl:value-of select="$info/gl-cor:periodCoveredEnd"/>,
          <xsl:value-of select="$info/gl-cor:uniqueID"/>
        </p>
        <table border="1">
          <tr><th>Tarih</th><th>Yevmiye No</th><th>Fiş No</th><th>Satır</th><th>Açıklama</th><th>Borç</th><th>Alacak</th></tr>
          <xsl:for-each select="gl-cor:accountingEntries/gl-cor:entryHeader">
            <xsl:variable name="account" select="gl-cor:entryDetail[1]/gl-cor:account"/>
            <tr>
              <th colspan="7" align="left">
                <xsl:value-of select="$account/gl-cor:accountMainID"/> - <xsl:value-of select="$account/gl-cor:accountMainDescription"/>
                <xsl:if test="$account/gl-cor:accountSub"> / <xsl:value-of select="$account/gl-cor:accountSub/gl-cor:accountSubID"/> - <xsl:value-of select="$account/gl-cor:accountSub/gl-cor:accountSubDescription"/></xsl:if>
              </th>
            </tr>
            <xsl:for-each select="gl-cor:entryDetail">
              <tr>
                <td><xsl:value-of select="gl-cor:postingDate"/></td>
                <td><xsl:value-of select="gl-bus:lineNumberCounter"/></td>
                <td><xsl:value-of select="gl-cor:documentReference"/></td>
                <td><xsl:value-of select="gl-cor:lineNumber"/></td>
                <td><xsl:value-of select="gl-cor:detailComment"/></td>
                <td align="right"><xsl:if test="gl-cor:debitCreditCode = 'D'"><xsl:value-of select="format-number(gl-cor:amount, '#,##0.00')"/></xsl:if></td>
                <td align="right"><xsl:if test="gl-cor:debitCreditCode = 'C'"><xsl:value-of select="format-number(gl-cor:amount, '#,##0.00')"/></xsl:if></td>
              </tr>
            </xsl:for-each>
            <tr>
              <th colspan="5" align="right">Bakiye</th>
              <th align="right"><xsl:value-of select="format-number(gl-bus:totalDebit, '#,##0.00')"/></th>
              <th align="right"><xsl:value-of select="format-number(gl-bus:totalCredit, '#,##0.00')"/></th>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
