<?xml version="1.0" encoding="utf-8"?>
<!-- Berat (stamp): schematron rules of the stamp of a journal or ledger part, as XSLT 1.0.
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
    <xsl:if test="not($info/gl-cor:entriesType = 'yevmiyedefter' or $info/gl-cor:entriesType = 'buyukdefter')"><Error>Defter türü (entriesType) yevmiyedefter ya da buyukdefter değil.</Error></xsl:if>
    <xsl:if test="translate($info/gl-cor:periodCoveredStart, '-', '') &gt; translate($info/gl-cor:periodCoveredEnd, '-', '')"><Error>Dönem başı (periodCoveredStart) dönem sonundan (periodCoveredEnd) sonra.</Error></xsl:if>
    <xsl:variable name="segment" select="xbrli:context/xbrli:entity/xbrli:segment"/>
    <xsl:if test="normalize-space($segment/gl-cor:uniqueID) = ''"><Error>Beratın kimliği (segment/uniqueID) yok.</Error></xsl:if>
    <xsl:if test="$info/gl-cor:entriesType = 'yevmiyedefter' and not($segment/gl-bus:numberOfEntries)"><Error>Yevmiye beratında kayıt sayısı (numberOfEntries) yok.</Error></xsl:if>
    <xsl:for-each select="gl-cor:accountingEntries/gl-cor:entryHeader/gl-cor:entryDetail[not(gl-cor:xbrlInfo/gl-cor:xbrlInclude = 'period_change')]">
      <Error>Vergi satırı <xsl:value-of select="gl-cor:lineNumber"/>: xbrlInclude period_change değil.</Error>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
