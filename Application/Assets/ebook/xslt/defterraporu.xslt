<?xml version="1.0" encoding="utf-8"?>
<!-- View of a report (defter raporu): the period's accounts, one table row an account with its
     debit and credit totals and counts (each account is a D line followed by its C line). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:xbrli="http://www.xbrl.org/2003/instance" xmlns:gl-cor="http://www.xbrl.org/int/gl/cor/2006-10-25" xmlns:gl-bus="http://www.xbrl.org/int/gl/bus/2006-10-25" exclude-result-prefixes="xbrli gl-cor gl-bus">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:template match="/xbrli:xbrl">
    <xsl:variable name="info" select="gl-cor:accountingEntries/gl-cor:documentInfo"/>
    <xsl:variable name="lines" select="gl-cor:accountingEntries/gl-cor:entryHeader/gl-cor:entryDetail"/>
    <html>
      <head><title>Defter Raporu</title></head>
      <body>
        <h1>Defter Raporu</h1>
        <p><xsl:value-of select="$info/gl-cor:entriesComment"/> (<xsl:value-of select="xbrli:context/xbrli:entity/xbrli:identifier"/>, <xsl:value-of select="$info/gl-cor:uniqueID"/>)</p>
        <table border="1">
          <tr><th>Hesap Kodu</th><th>Hesap Adı</th><th>Borç</th><th>Borç Kayıt</th><th>Alacak</th><th>Alacak Kayıt</th></tr>
          <xsl:for-each select="$lines[gl-cor:debitCreditCode = 'D']">
            <xsl:variable name="credit" select="following-sibling::gl-cor:entryDetail[1]"/>
            <tr>
              <td><xsl:value-of select="gl-cor:account/gl-cor:accountMainID"/></td>
              <td><xsl:value-of select="gl-cor:account/gl-cor:accountMainDescription"/></td>
              <td align="right"><xsl:value-of select="format-number(gl-cor:amount, '#,##0.00')"/></td>
              <td align="right"><xsl:value-of select="gl-cor:documentApplyToNumber"/></td>
              <td align="right"><xsl:value-of select="format-number($credit/gl-cor:amount, '#,##0.00')"/></td>
              <td align="right"><xsl:value-of select="$credit/gl-cor:documentApplyToNumber"/></td>
            </tr>
          </xsl:for-each>
          <tr>
            <th colspan="2" align="right">Toplam</th>
            <th align="right"><xsl:value-of select="format-number(sum($lines[gl-cor:debitCreditCode = 'D']/gl-cor:amount), '#,##0.00')"/></th>
            <th/>
            <th align="right"><xsl:value-of select="format-number(sum($lines[gl-cor:debitCreditCode = 'C']/gl-cor:amount), '#,##0.00')"/></th>
            <th/>
          </tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
