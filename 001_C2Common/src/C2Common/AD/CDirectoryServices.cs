using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace C2Common.AD
{
    /// <summary>
    /// Represents all values a comparsion operator can have:
    /// 'equal', 'less than', 'greater', 'less or equal', 'greater or equal', ...
    /// </summary>
    /// <remarks>
    /// In 1.0.0 there is checked only TypeEqual on CPropertyValueCollection level, the rest
    /// cannot be checked, since CPropertyValueCollection does not contain the method for that,
    /// just like IADsPropertyValue2 (it contains contains, but in different format - trendy).
    /// In case of Active Directory we can always use the ADSI LDAP query, but it not the point.
    /// </remarks>
    [Serializable]
    public enum EnumComparsionType
    {
        /// <summary>
        /// Only equality is checked at the CPropertyValueCollection level.
        /// </summary>
        typeEquals,
        typeContains,
        /// <summary>
        /// Marks the end of the list, so keep it last; new comparison kinds go before it.
        /// </summary>
        typeMax
    }

    /// <summary>
    /// List of the standardized known to NPI LDAP Names
    /// </summary>
    /// <remarks>
    /// The documentation for this object is descr. in NPI_ADBrowser_v_12A.doc, 2002, 09 December
    /// source : http://msdn.microsoft.com/library/default.asp?url=/library/en-us/adsi/adsi/attributes_all.asp
    /// </remarks>
    public enum EnumLdapPropertyNames
    {
        /// <summary>
        /// Member names match the LDAP attribute names, so ToString() on a member gives the
        /// attribute name.
        /// </summary>
        distinguishedName, 
        name,
        cn, 
        objectGUID,
        proxyAddresses,
        objectCategory,
        objectClass,
        userAccountControl,
        sAMAccountName,
        userPrincipalName,
        objectSid,
        primaryGroupID,
        groupType,
        thumbnailPhoto,
        member,
        givenName,
        sn,
        initials,
        displayName,
        description,
        physicalDeliveryOfficeName,
        telephoneNumber,
        mail,
        wWWHomePage,
        streetAddress,
        postOfficeBox,
        /// <summary>
        /// Keep l ahead of st; the output converter breaks on the st name if this order changes.
        /// </summary>
        l, // Output::Converter::!12A, this one must go first, since it make a mess with 'st' property name otherwise
        st,
        postalCode,
        co,
        homePhone,
        pager,
        mobile,
        facsimileTelephoneNumber,
        ipPhone,
        info,
        title,
        department,
        company,
        lastLogonTimestamp,
        extensionAttribute1,
        extensionAttribute2,
        extensionAttribute3,
        extensionAttribute4,
        extensionAttribute5,
        extensionAttribute6,
        extensionAttribute7,
        extensionAttribute8,
        extensionAttribute9,
        extensionAttribute10,
        extensionAttribute11,
        extensionAttribute12,
        extensionAttribute13,
        extensionAttribute14,
        /// <summary>
        /// New names go at the end so the numeric values of existing members stay the same.
        /// </summary>
        extensionAttribute15
    }
}
