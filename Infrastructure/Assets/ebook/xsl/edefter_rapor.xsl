<?xml version="1.0" encoding="utf-8"?>
<!-- Defter raporu (report): schematron rules of the report of a period, as XSLT 1.0.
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
    <xsl:if test="not($info/gl-cor:entriesType = 'trialbalance')"><Error>Defter türü (entriesType) trialbalance değil.</Error></xsl:if>
    <xsl:if test="translate($info/gl-cor:periodCoveredStart, '-', '') &gt; translate($info/gl-cor:periodCoveredEnd, '-', '')"><Error>Dönem başı (periodCoveredStart) dönem sonundan (periodCoveredEnd) sonra.</Error></xsl:if>
    <xsl:variable name="lines" select="gl-cor:accountingEntries/gl-cor:entryHeader/gl-cor:entryDetail"/>
    <xsl:for-each select="$lines">
      <xsl:variable name="i" select="position()"/>
      <xsl:variable name="side" select="substring('CD', $i mod 2 + 1, 1)"/>
      <xsl:if test="gl-cor:lineNumber != $i"><Error>Satır <xsl:value-of select="$i"/>: satır numarası <xsl:value-of select="gl-cor:lineNumber"/>.</Error></xsl:if>
      <xsl:if test="gl-cor:debitCreditCode != $side"><Error>Satır <xsl:value-of select="gl-cor:lineNumber"/>: <xsl:value-of select="$side"/> satırı bekleniyordu.</Error></xsl:if>
      <xsl:if test="$side = 'C' and gl-cor:account/gl-cor:accountMainID != $lines[$i - 1]/gl-cor:account/gl-cor:accountMainID"><Error>Satır <xsl:value-of select="gl-cor:lineNumber"/>: borç satırıyla aynı hesapta değil.</Error></xsl:if>
    </xsl:for-each>
    <xsl:if test="round(sum($lines[gl-cor:debitCreditCode = 'D']/gl-cor:amount) * 100) != round(sum($lines[gl-cor:debitCreditCode = 'C']/gl-cor:amount) * 100)"><Error>Raporun borç toplamı alacak toplamına eşit değil.</Error></xsl:if>
  </xsl:template>
</xsl:stylesheet>
