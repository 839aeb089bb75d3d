/*
 * Checks that DynamicTableCache builds the "order" table configuration from the attributes on
 * OrderDto and OrderLineDto. It covers field lists and their ordering, widths, default sorts and
 * filters, filter types, and localized operator labels. Each lookup first sets the thread's
 * cultures, because the cache returns culture-specific configs and display names come from the
 * test localizer. The static constructor makes Db seed the database and register services before
 * any config is built.
 */
using System.Globalization;
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.FreesqlContext.DynamicTables;
using Xunit;

namespace RALVAVEX.FreesqlContext.Tests
{
    public class DynamicTableConfigTests
    {
        /// <summary>
        /// Touching Db.Fsql runs Db's static constructor, so the service provider and TestLocalizer
        /// exist before the first config is requested.
        /// </summary>
        static DynamicTableConfigTests() => _ = Db.Fsql;

        private static DynamicTableConfig Config(string culture, bool isDebugger = false)
        {
            // Both cultures are set because labels follow the UI culture, as the last test shows.
            // The settings remain for later calls on the same thread.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
            return DynamicTableCache.GetTableConfigByDynamicCode("order", isDebugger);
        }

        [Fact]
        public void TableConfig_IsBuiltFromTheDtoAttributes()
        {
            var config = Config("en-US");

            Assert.Equal(typeof(OrderDto), config.DtoType);
            // Fields without FilterSort come first in declaration order, with the subquery DTO's
            // Product after the main DTO's fields. Amount (FilterSort 1) and Code (2) go last, and
            // Id and Total are absent.
            Assert.Equal(new[] { "CreatedAt", "IsPaid", "Status", "Remark", "CustomerName", "Product", "Amount", "Code" }, config.SysFilterFields);
            Assert.Equal(new[] { "Code", "Amount", "CustomerName" }, config.SysSortFields);
            // Amount's bare Display gets width 120 while Code keeps its 200, and the list follows
            // DisplayOrder.
            Assert.Equal(new[] { ("Amount", 120), ("Code", 200) }, config.DefaultVisibleFields.Select(f => (f.FieldName, f.Width)));
            Assert.Equal(new[] { "Amount", "Code" }, config.SysVisibleFields);
            // The stored FilterSort is the field's final position in the list above, not the
            // attribute value: Amount becomes 6 and Code 7.
            Assert.Equal((6, 7, 0, 1), (config.FieldDict["Amount"].FilterSort, config.FieldDict["Code"].FilterSort,
                config.FieldDict["Amount"].DisplayOrder, config.FieldDict["Code"].DisplayOrder));
            // Each IsDefaultFilter field becomes its own group with a single child, in declaration
            // order.
            Assert.Equal(new[] { "Code", "IsPaid" }, config.PageDefaultFilterFields.Select(g => g.ChildrenFields.Single().FieldName));
            // Default sorts follow Priority, so Amount (1) precedes Code (2). Only Code asks for
            // ascending.
            Assert.Equal(new[] { ("Amount", SortDirection.Desc), ("Code", SortDirection.Asc) }, config.DefaultSorts.Select(s => (s.FieldName, s.Direction)));
            // Only OrderDto.Code has a translation in TestLocalizer, so Amount falls back to its
            // field name.
            Assert.Equal("订单号", config.FieldDict["Code"].FieldDisplayName);
            Assert.Equal("Amount", config.FieldDict["Amount"].FieldDisplayName);
        }

        [Fact]
        public void FieldRules_MapInferAndMarkEachField()
        {
            var fields = Config("en-US").FieldDict;

            // Nine OrderDto properties plus Product. OrderLineDto's Code shares its key with
            // OrderDto's Code, and the next lines show the main field is the one kept.
            Assert.Equal(10, fields.Count);
            Assert.False(fields["Code"].IsSubquery);
            Assert.True(fields["Product"].IsSubquery);
            Assert.Equal(typeof(OrderLine), fields["Product"].TableType);
            // Remark takes its column name from the Column attribute on SalesOrder, and
            // CustomerName takes it from FieldMap's FieldName.
            Assert.Equal(("remark_text", "Name"), (fields["Remark"].DatabaseFieldName, fields["CustomerName"].DatabaseFieldName));
            // Filter types follow the property types string, decimal, DateTime, bool and enum.
            // Total is Computed and gets None despite its Filter attribute.
            Assert.Equal(new[] { FilterType.Text, FilterType.Number, FilterType.Date, FilterType.Boolean, FilterType.DropdownSelect, FilterType.None },
                new[] { "Code", "Amount", "CreatedAt", "IsPaid", "Status", "Total" }.Select(f => fields[f].FilterType));
            // EnumCode comes from the EnumLanguage attribute on OrderStatus.
            Assert.Equal(("order_status", DropDownType.Static, true), (fields["Status"].EnumCode, fields["Status"].DropDownType, fields["Status"].IsMultiple));
            Assert.True(fields["Id"].IsRelationKey);
            // The relation key carries no Filter attribute, yet it is typed DropdownSelect.
            Assert.Equal(FilterType.DropdownSelect, fields["Id"].FilterType);
            Assert.Equal(80, fields["Total"].Width);
        }

        [Fact]
        public void SupportedOperators_FollowTheFilterTypeAndCultureAndAreNarrowedByCustomOperators()
        {
            var en = Config("en-US");
            // Text fields get seven operators. Numbers also get seven, booleans two, dates six and
            // dropdowns three.
            Assert.Equal(new[] { "Equal", "Not Equal", "Contains", "Starts With", "Ends With", "Is Empty", "Is Not Empty" },
                en.FieldDict["Code"].SupportedOperators.Select(o => o.DictLabel));
            Assert.Equal(7, en.FieldDict["Amount"].SupportedOperators.Count);
            Assert.Equal(new[] { "Equal", "Not Equal" }, en.FieldDict["IsPaid"].SupportedOperators.Select(o => o.DictLabel));
            Assert.Equal(new[] { "Range", "Later", "Before", "Contains", "Is Empty", "Is Not Empty" }, en.FieldDict["CreatedAt"].SupportedOperators.Select(o => o.DictLabel));
            Assert.Equal(new[] { "Equal", "Not Equal", "Contains" }, en.FieldDict["Status"].SupportedOperators.Select(o => o.DictLabel));
            // CustomOperators narrows Remark to exactly its two listed operators, in the listed
            // order.
            Assert.Equal(new[] { "Equal", "Contains" }, en.FieldDict["Remark"].SupportedOperators.Select(o => o.DictLabel));

            // Repeated non-debugger lookups in one culture return the same instance. Passing
            // isDebugger or switching culture yields a different object.
            Assert.Same(Config("zh-CN"), Config("zh-CN"));
            Assert.NotSame(Config("zh-CN"), Config("zh-CN", isDebugger: true));
            Assert.NotSame(Config("zh-CN"), Config("en-US"));
            var zh = Config("zh-CN", isDebugger: true);
            Assert.Equal(new[] { "等于", "包含" }, zh.FieldDict["Remark"].SupportedOperators.Select(o => o.DictLabel));
            Assert.Equal(new[] { "范围", "晚于", "早于", "包含", "为空", "不为空" }, zh.FieldDict["CreatedAt"].SupportedOperators.Select(o => o.DictLabel));

            // With the invariant culture the labels come out the same as under zh-CN.
            Assert.Equal("等于", Config("", isDebugger: true).FieldDict["Remark"].SupportedOperators[0].DictLabel);
            // The formatting culture and the UI culture differ here, and the labels follow the UI
            // culture.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
            Assert.Equal("等于", DynamicTableCache.GetTableConfigByDynamicCode("order").FieldDict["Remark"].SupportedOperators[0].DictLabel);
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            // Changing only the UI culture switches the labels to English.
            Assert.Equal("Equal", DynamicTableCache.GetTableConfigByDynamicCode("order").FieldDict["Remark"].SupportedOperators[0].DictLabel);
        }

        [Fact]
        public void EmptyOrUnknownCode_Throws()
        {
            // Empty and unregistered codes both raise ArgumentException.
            Assert.Throws<ArgumentException>(() => DynamicTableCache.GetTableConfigByDynamicCode(""));
            Assert.Throws<ArgumentException>(() => DynamicTableCache.GetTableConfigByDynamicCode("unknown"));
        }
    }
}
