/*
 * Checks the value equality of the model types. Entities and periods use XbrlEquals, typed domain
 * members compare their child lists regardless of order, and measures and schemes hash and compare
 * equal to their clones.
 */
using System.Collections.Generic;
using XbrlExport.Enums;
using XbrlExport.Models;
using Xunit;
using static XbrlExport.Tests.Instance;

namespace XbrlExport.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// The children are copied into a new list for each member.
        /// </summary>
        private static TypedDomainMember Member(string name, string value, params TypedDomainMember[] items)
        {
            return new TypedDomainMember(name, value, new List<TypedDomainMember>(items));
        }

        [Fact]
        public void XbrlEqualsComparesSuffixByValueAndMatchesInstants()
        {
            // This entity differs from Entity in id, flag and name and has a new suffix instance
            // with the same values, so the XbrlEquals result below shows that those fields are
            // ignored and that the suffix is compared by value.
            var other = new XbrlEntity("e2", false, "123", new EntityIdentifierSuffix("branch", "-01"), Entity.Scheme, "Other");
            // The instant falls on Duration's end date, so the false result below comes from the
            // period type or start date, not the date alone.
            var instant = new XbrlPeriod("p2", false, "end", PeriodType.Instant, Duration.EndDate.Value, null, PeriodRole.EndDate, XbrlPeriod.CurrentPeriodCategoryId);

            Assert.True(XbrlEntity.XbrlEquals(Entity, other));
            Assert.True(XbrlPeriod.XbrlEquals(instant, (XbrlPeriod)instant.Clone()));
            Assert.False(XbrlPeriod.XbrlEquals(instant, Duration));
        }

        [Fact]
        public void TypedMembersAreEqualOnlyWithTheSameChildren()
        {
            var leaf = Member("ex:Outer", "");
            var nested = Member("ex:Outer", "", Member("ex:A", "1"), Member("ex:B", "2"));

            // A leaf and the same name with children are unequal in both directions.
            Assert.False(leaf.Equals(nested));
            Assert.False(nested.Equals(leaf));
            // The children here are in reverse order and still compare equal, so child order plays
            // no part in equality.
            Assert.True(nested.Equals(Member("ex:Outer", "", Member("ex:B", "2"), Member("ex:A", "1"))));
            // The text lists name and value, then each child's name and value in list order; the
            // empty value shows as nothing between two commas.
            Assert.Equal("ex:Outer, , ex:A, 1, ex:B, 2", nested.ToString());
        }

        [Fact]
        public void AMeasureAndItsCopyAreOneInAHashSet()
        {
            // One entry after adding a clone means Equals and GetHashCode both go by value.
            var measures = new HashSet<XbrlMeasure> { Euro, (XbrlMeasure)Euro.Clone() };

            Assert.Single(measures);
        }

        [Fact]
        public void ASchemeAndItsCopyAreOneInAHashSet()
        {
            var schemes = new HashSet<EntityScheme> { Entity.Scheme, (EntityScheme)Entity.Scheme.Clone() };

            Assert.Single(schemes);
        }
    }
}
