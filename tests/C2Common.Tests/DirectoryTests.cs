/*
 * Checks directory-name, SID and search-criterion types without contacting a directory server,
 * plus the wrapper that marshals the object picker's init info. Distinguished names are parsed
 * from LDAP paths, compared regardless of case and spaces, tested for containment and turned into
 * canonical names. SIDs are split from their text and binary forms, and criteria are rendered as
 * text and matched against values. Several types are also round-tripped through
 * CObjectCloner.ProceedWcf and must come back equal.
 */
using System;
using System.Security.Principal;
using C2Common.AD;
using C2Interop;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// J17 directory names, values and criteria without a server; J19 the object picker's
    /// init-info marshalling.
    /// </summary>
    public class DirectoryTests
    {
        [Fact]
        public void DistinguishedNamesParseCompareAndNestWithoutAServer()
        {
            // The server prefix is dropped from Value, while the escaped comma inside the CN stays
            // escaped.
            CDistinguishedName user = new CDistinguishedName(@"LDAP://dc1.corp.example.com/CN=Smith\, John,OU=Sales/EU,DC=corp,DC=example,DC=com");
            Assert.Equal(@"CN=Smith\, John,OU=Sales/EU,DC=corp,DC=example,DC=com", user.Value);
            // The canonical form starts with the DC parts joined by dots, then the remaining names
            // from the top down; a slash inside a name gets a backslash because slash separates
            // canonical parts.
            Assert.Equal(@"corp.example.com/Sales\/EU/Smith\, John", user.ToCanonicalName());

            // Lower-case attribute types, a space after a comma and mixed-case values, all
            // expected to compare equal to the usual form.
            CDistinguishedName ou = new CDistinguishedName("ou=sales/eu, dc=CORP,dc=example,dc=com");
            // Containment is one-way: the user lies under the OU, not the reverse.
            Assert.True(user.Contains(ou));
            Assert.False(ou.Contains(user));
            Assert.False(user.Equals(ou));
            Assert.True(ou.Equals(new CDistinguishedName("OU=Sales/EU,DC=corp,DC=example,DC=com")));

            CDistinguishedName copy = CObjectCloner<CDistinguishedName>.ProceedWcf(user);
            Assert.Equal(user.Value, copy.Value);
            Assert.True(copy.Equals(user));

            // Value is settable and the canonical name follows the new value.
            copy.Value = "CN=Jones,OU=Sales/EU,DC=corp,DC=example,DC=com";
            Assert.Equal(@"corp.example.com/Sales\/EU/Jones", copy.ToCanonicalName());
            // Minimal case: a single DC part gives "corp" before the slash.
            Assert.Equal("corp/u", new CDistinguishedName { Value = "CN=u,DC=corp" }.ToCanonicalName());
        }

        [Fact]
        public void SidsSplitIntoDomainAndRelativeParts()
        {
            // The split is at the last hyphen: everything before it is the domain part and the
            // final number is the incremented part.
            CSidSplitter split = new CSidSplitter("S-1-5-21-1004336348-1177238915-682003330-512");
            Assert.Equal("S-1-5-21-1004336348-1177238915-682003330", split.SidDomainPart);
            Assert.Equal("512", split.SidIncrementedPart);

            // The binary form is built with the platform's SecurityIdentifier, so the binary
            // constructor is checked against a known text form.
            SecurityIdentifier sid = new SecurityIdentifier("S-1-5-21-1-2-3-1105");
            byte[] binary = new byte[sid.BinaryLength];
            sid.GetBinaryForm(binary, 0);
            // Passed wrapped in ADValueBinary; ToString must give back the same text form.
            CSidSplitter fromBinary = new CSidSplitter(new ADValueBinary(binary));
            Assert.Equal("S-1-5-21-1-2-3-1105", fromBinary.ToString());
            Assert.Equal("1105", fromBinary.SidIncrementedPart);
        }

        [Fact]
        public void CriteriaReadAsTextAndMatchStringValues()
        {
            // The value has surrounding spaces and upper case; ToString shows it trimmed.
            ADPropertyCompareCriterion mail = new ADPropertyCompareCriterion(new ADPropertyName(EnumLdapPropertyNames.mail, "E-mail"), new ADValueString(" SMITH "), EnumComparsionType.typeContains);
            ADPropertyCompareCriterion name = new ADPropertyCompareCriterion(new ADPropertyName("cn", ""), new ADValueString("john smith"), EnumComparsionType.typeEquals);
            Assert.Equal("[E-mail] contains 'SMITH'", mail.ToString());
            Assert.Equal("[cn] equals 'john smith'", name.ToString());
            // A null value is shown as "empty".
            Assert.Equal("[cn] equals empty", new ADPropertyCompareCriterion(new ADPropertyName("cn", ""), null, EnumComparsionType.typeEquals).ToString());

            // Without AndCondition the criteria are joined with OR.
            ADPropertyCompareCriteria criteria = new ADPropertyCompareCriteria { mail, name };
            Assert.Equal("[E-mail] contains 'SMITH' OR [cn] equals 'john smith'", criteria.ToString());
            criteria.AndCondition = true;
            Assert.Contains("' AND [cn]", criteria.ToString());

            // The empty string is expected to be dropped, which leaves Count at 2.
            ADValueString values = new ADValueString(new[] { "Jane Doe", " John Smith ", "" });
            Assert.Equal(2, values.Count);
            // Compare succeeds if any value satisfies the criterion; contains ignores case and
            // surrounding spaces, so " John Smith " contains "SMITH".
            Assert.True(ADValuesComparator.Compare(values, mail));
            Assert.True(ADValuesComparator.Compare(values, name));
            // Equals needs the whole value: "John Smithers" does not equal "john smith".
            Assert.False(ADValuesComparator.Compare(new ADValueString("John Smithers"), name));
            // An integer value does not match a string criterion.
            Assert.False(ADValuesComparator.Compare(new ADValueInteger(5), name));
            // A criterion with an empty string value matches nothing.
            Assert.False(ADValuesComparator.Compare(values, new ADPropertyCompareCriterion(new ADPropertyName("cn", ""), new ADValueString(), EnumComparsionType.typeEquals)));

            ADPropertyCompareCriterion copy = CObjectCloner<ADPropertyCompareCriterion>.ProceedWcf(mail);
            Assert.Equal(mail.ToString(), copy.ToString());
            Assert.IsType<ADValueString>(copy.PropertyValue);
            // Integer and binary values must also survive the round trip with their data.
            Assert.Equal(new[] { 1, 2 }, CObjectCloner<ADValueInteger>.ProceedWcf(new ADValueInteger(new[] { 1, 2 })));
            Assert.Equal(new byte[] { 1, 2 }, CObjectCloner<ADValueBinary>.ProceedWcf(new ADValueBinary(new byte[] { 1, 2 })).Data);
        }

        [Fact]
        public void ObjectPickerInitInfoMarshalsScopesAndAttributeNames()
        {
            CObjSel.DSOP_SCOPE_INIT_INFO[] aScopes =
            {
                new CObjSel.DSOP_SCOPE_INIT_INFO { flType = CObjSel.DSOP_SCOPE_TYPE.DSOP_SCOPE_TYPE_GLOBAL_CATALOG, pwzADsPath = "GC://corp" },
                new CObjSel.DSOP_SCOPE_INIT_INFO { flType = CObjSel.DSOP_SCOPE_TYPE.DSOP_SCOPE_TYPE_TARGET_COMPUTER, pwzDcName = "dc1", hr = 5 },
            };
            // CDsopInitInfo keeps the managed arrays and a Struct whose counts follow them.
            CObjSel.CDsopInitInfo info = new CObjSel.CDsopInitInfo();
            info.aDsScopeInfos = aScopes;
            info.apwzAttributeNames = new[] { "mail", "objectSid" };
            // A second assignment replaces the first array, so the count must read 3, not 2 or 5.
            info.apwzAttributeNames = new[] { "mail", "objectSid", "cn" };

            Assert.Equal(2u, info.Struct.cDsScopeInfos);
            Assert.Equal(3u, info.Struct.cAttributesToFetch);
            Assert.Equal(aScopes, info.aDsScopeInfos);
            Assert.Equal(new[] { "mail", "objectSid", "cn" }, info.apwzAttributeNames);

            // Assigning null clears the scopes and sets the count to 0.
            info.aDsScopeInfos = null;
            Assert.Null(info.aDsScopeInfos);
            Assert.Equal(0u, info.Struct.cDsScopeInfos);
        }
    }
}
