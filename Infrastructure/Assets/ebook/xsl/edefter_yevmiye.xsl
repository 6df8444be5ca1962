<?xml version="1.0" encoding="utf-8"?>
<!-- Yevmiye defteri (journal): schematron rules of a journal, as XSLT 1.0.
     Every broken rule writes an Error element; none written means the document passes. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:xbrli="http://www.xbrl.org/2003/instance" xmlns:gl-cor="http://www.xbrl.org/int/gl/cor/2006-10-25" xmlns:gl-bus="http://www.xbrl.org/int/gl/bus/2006-10-25" xmlns:ds="http://www.w3.org/2000/09/xmldsig#">
  <xsl:output method="xml" indent="yes"/>
  <xsl:template match="/">
    <Errors>
      <xsl:if test="not(xbrli:xbrl)"><Error>Belgenin kökü xbrli:xbrl değil.</Error></xsl:if>
      <xsl:apply-templates select="xbrli:xbrl"/>
    </Errors>
  </xsl:template>
  <xsl:template match="xbrli:xbrl">
    <xsl:variable name="info" select="gl-cor:accountingEntries/gl-cor:documentInfo"/>
    <xsl:if test="not($info/gl-cor:entriesType = 'yevmiyedefter')"><Error>Defter türü (entriesType) yevmiyedefter değil.</Error></xsl:if>
    <xsl:if test="translate($info/gl-cor:periodCoveredStart, '-', '') &gt; translate($info/gl-cor:periodCoveredEnd, '-', '')"><Error>Dönem başı (periodCoveredStart) dönem sonundan (periodCoveredEnd) sonra.</Error></xsl:if>
    <xsl:for-each select="gl-cor:accountingEntries/gl-cor:entryHeader">
      <xsl:variable name="debit" select="sum(gl-cor:entryDetail[gl-cor:debitCreditCode = 'D']/gl-cor:amount)"/>
      <xsl:variable name="credit" select="sum(gl-cor:entryDetail[gl-cor:debitCreditCode = 'C']/gl-cor:amount)"/>
      <xsl:if test="normalize-space(gl-cor:entryNumber) = ''"><Error>Yevmiye <xsl:value-of select="position()"/>: fiş numarası (entryNumber) yok.</Error></xsl:if>
      <xsl:if test="not(gl-cor:entryDetail)"><Error>Yevmiye <xsl:value-of select="gl-cor:entryNumber"/>: satırı yok.</Error></xsl:if>
      <xsl:if test="round($debit * 100) != round($credit * 100)"><Error>Yevmiye <xsl:value-of select="gl-cor:entryNumber"/>: borç toplamı (<xsl:value-of select="$debit"/>) alacak toplamına (<xsl:value-of select="$credit"/>) eşit değil.</Error></xsl:if>
      <xsl:if test="round($debit * 100) != round(gl-bus:totalDebit * 100) or round($credit * 100) != round(gl-bus:totalCredit * 100)"><Error>Yevmiye <xsl:value-of select="gl-cor:entryNumber"/>: totalDebit/totalCredit satırların toplamına eşit değil.</Error></xsl:if>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
