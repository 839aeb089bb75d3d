/*
 * Turns one DTO property into a TableFieldInfo for a dynamic table by reading its attributes
 * through reflection. WithFieldMapping must run first, because it creates the shared _fieldInfo.
 * Every later With* step returns early while _fieldInfo is still null. The later steps add filter,
 * sort, display and computed settings onto that same object, and Build hands it back. Properties
 * marked with ComputedAttribute are kept out of both filtering and sorting.
 */
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.DTO.Models.DynamicTables.Attributes;
using RALVAVEXLocalization;
using Microsoft.Extensions.Localization;
using RALVAVEX.Core.Infrastructure;
using RALVAVEX.Utility;
using FreeSql.DataAnnotations;
using System.Reflection;

namespace RALVAVEX.FreesqlContext.DynamicTables
{
    /// <summary>
    /// 字段信息构建器 - 使用建造者模式
    /// </summary>
    internal class TableFieldInfoBuilder
    {
        private readonly PropertyInfo _property;
        /// <summary>
        /// Stays null until WithFieldMapping receives a non-null attribute, so Build can return
        /// null.
        /// </summary>
        private TableFieldInfo _fieldInfo;

        public TableFieldInfoBuilder(PropertyInfo property)
        {
            _property = property;
        }

        /// <summary>
        /// 应用字段映射信息
        /// </summary>
        public TableFieldInfoBuilder WithFieldMapping(IFieldMapAttribute? fieldMapAttribute)
        {
            // Returning without creating _fieldInfo turns every later With* call on this builder
            // into a no-op.
            if (fieldMapAttribute == null) return this;

            var localizer = EngineContext.Current.Resolve<IStringLocalizer<CustomStringLocalizer>>();

            // 获取数据库字段名
            var actualFieldName = !string.IsNullOrEmpty(fieldMapAttribute.FieldName)
                ? fieldMapAttribute.FieldName
                : _property.Name;
            // The column is looked up on the mapped table type, not on the DTO. FieldName and
            // DtoPropertyName keep the DTO property name, while DatabaseFieldName may differ from
            // it.
            var databaseFieldName = GetDatabaseFieldName(fieldMapAttribute.TableType, actualFieldName);

            // 显示名称
            var i18nKey = $"{_property.DeclaringType!.Name}.{fieldMapAttribute.DisplayName}";
            // For example, DisplayName "Amount" declared on OrderDto gives the key
            // "OrderDto.Amount". If the localizer returns an empty value or that key unchanged,
            // the raw "Amount" is used instead.
            var fieldDisplayName = localizer[i18nKey].Value;
            if (fieldDisplayName.IsEmpty() || fieldDisplayName == i18nKey)
            {
                fieldDisplayName = fieldMapAttribute.DisplayName;
            }

            // 检查关联字段
            var relationKeyAttribute = _property.GetCustomAttribute<RelationKeyAttribute>();

            // 创建基础FieldInfo
            _fieldInfo = new TableFieldInfo
            {
                TableType = fieldMapAttribute.TableType,
                FieldName = _property.Name,
                DatabaseFieldName = databaseFieldName,
                DtoPropertyName = _property.Name,
                PropertyType = _property.PropertyType,
                FieldDisplayName = fieldDisplayName,
                IsSubquery = fieldMapAttribute.IsSubTable,
                IsRelationKey = relationKeyAttribute != null,
                FilterType = relationKeyAttribute != null ? FilterType.Enum : FilterType.None,
                I18nKey = i18nKey
            };

            // FilterType starts as Enum for relation keys and None otherwise. WithFilter replaces
            // it whenever the property has a FilterAttribute and is not computed.
            return this;
        }

        /// <summary>
        /// 应用过滤器信息
        /// </summary>
        public TableFieldInfoBuilder WithFilter()
        {
            if (_fieldInfo == null) return this;

            var filterAttribute = _property.GetCustomAttribute<FilterAttribute>();
            var computedAttribute = _property.GetCustomAttribute<ComputedAttribute>();
            // 如果没有过滤器属性或是计算字段，则不处理
            if (filterAttribute == null || computedAttribute != null) return this;
            // Only properties with a FilterAttribute and no ComputedAttribute get this far.
            _fieldInfo.IsFilterable = true;

            var filterType = filterAttribute.FilterType;

            // 如果是默认的基础字段类型，自动推断类型
            if (filterType == FilterType.None)
            {
                // None on the attribute means the filter type comes from the property's CLR type.
                filterType = InferFilterTypeFromProperty(_property);
            }

            // 根据过滤类型决定是否允许多选
            var isMultiple = (filterType == FilterType.Enum || filterType == FilterType.RelationKey) && filterAttribute.IsMultiple;

            // IsMultiple only survives for Enum or RelationKey filters. A String filter whose
            // attribute says IsMultiple = true still ends up with false.
            _fieldInfo.FilterType = filterType;
            _fieldInfo.FilterSort = filterAttribute.FilterSort;
            // The operator list depends on the final, possibly inferred, filter type plus any
            // custom operators from the attribute.
            _fieldInfo.SupportedOperators = DynamicTableCache.GetSupportedOperators(filterType, filterAttribute.CustomOperators);
            _fieldInfo.DropDownType = filterAttribute.DropDownType;
            _fieldInfo.IsDefaultFilter = filterAttribute.IsDefaultFilter;
            // FilterDisplayOrder and FilterSort both take the same attribute value.
            _fieldInfo.FilterDisplayOrder = filterAttribute.FilterSort;
            _fieldInfo.FilterGroup = filterAttribute.FilterGroup;
            _fieldInfo.IsMultiple = isMultiple;

            // 处理枚举类型
            string? enumCode = null;
            var propertyType = _property.PropertyType;
            // A nullable enum is unwrapped here so that the IsEnum check below still matches it.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                propertyType = propertyType.GetGenericArguments()[0];
            }

            if (propertyType.IsEnum)
            {
                var enumCodeAttr = propertyType.GetCustomAttribute<EnumLanguageAttribute>();
                if (enumCodeAttr != null)
                {
                    // EnumCode stays null when the enum type has no EnumLanguageAttribute.
                    enumCode = enumCodeAttr.Code.ToString();
                }

                _fieldInfo.IgnoreEnumValues = filterAttribute.IgnoreEnumValues;
                _fieldInfo.EnumCode = enumCode;
                // For enum properties, Static overrides the DropDownType copied from the attribute
                // a few lines above.
                _fieldInfo.DropDownType = DropDownType.Static;
            }

            return this;
        }

        /// <summary>
        /// 应用排序信息
        /// </summary>
        public TableFieldInfoBuilder WithSort()
        {
            if (_fieldInfo == null) return this;

            var sortableAttribute = _property.GetCustomAttribute<SortableAttribute>();
            var computedAttribute = _property.GetCustomAttribute<ComputedAttribute>();
            // Computed properties are never sortable, even when they carry a SortableAttribute.
            if (sortableAttribute == null || computedAttribute != null) return this;

            // The attribute's presence alone does not enable sorting, because its IsSortable value
            // is copied as is.
            _fieldInfo.IsSortable = sortableAttribute.IsSortable;
            _fieldInfo.SortablePriority = sortableAttribute.Priority;
            _fieldInfo.IsDefaultSort = sortableAttribute.IsDefaultSort;
            _fieldInfo.DefaultValueIsAsc = sortableAttribute.DefaultValueIsAsc;

            return this;
        }

        /// <summary>
        /// 应用显示信息
        /// </summary>
        public TableFieldInfoBuilder WithDisplay()
        {
            if (_fieldInfo == null) return this;

            var displayAttribute = _property.GetCustomAttribute<DisplayAttribute>();
            if (displayAttribute == null) return this;

            // IsConfigVisible is true whenever a DisplayAttribute exists, even if that attribute's
            // IsVisible is false.
            _fieldInfo.IsConfigVisible = true;
            _fieldInfo.IsVisible = displayAttribute.IsVisible;
            _fieldInfo.DisplayOrder = displayAttribute.DisplayOrder;
            _fieldInfo.Width = displayAttribute.Width;
            _fieldInfo.FixedType = displayAttribute.FixedType;
            _fieldInfo.Format = displayAttribute.Format;
            return this;
        }

        /// <summary>
        /// 应用计算字段信息
        /// </summary>
        public TableFieldInfoBuilder WithComputed()
        {
            if (_fieldInfo == null) return this;

            var computedAttribute = _property.GetCustomAttribute<ComputedAttribute>();
            if (computedAttribute == null) return this;

            // If this runs after WithDisplay, these four values overwrite the ones copied from
            // DisplayAttribute. Format and IsConfigVisible are left untouched.
            _fieldInfo.IsVisible = computedAttribute.IsVisible;
            _fieldInfo.DisplayOrder = computedAttribute.DisplayOrder;
            _fieldInfo.Width = computedAttribute.Width;
            _fieldInfo.FixedType = computedAttribute.FixedType;

            return this;
        }

        /// <summary>
        /// 构建最终的字段信息
        /// </summary>
        public TableFieldInfo Build()
        {
            // Returns null if WithFieldMapping never ran or received a null attribute.
            return _fieldInfo;
        }

        /// <summary>
        /// 从属性名获取数据库字段名
        /// </summary>
        private string GetDatabaseFieldName(Type tableType, string propertyName)
        {
            // Any exception from reflection, such as an ambiguous property match, falls back to
            // the unchanged name.
            try
            {
                // Only public instance properties of the table type are considered.
                var property = tableType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (property == null) return propertyName;
                // 使用 FreeSql.DataAnnotations.ColumnAttribute
                var columnAttribute = property.GetCustomAttribute<ColumnAttribute>(false);
                if (columnAttribute == null || columnAttribute.Name.IsEmpty()) return propertyName;
                // For example, a column name of " order_no " comes back as "order_no".
                return columnAttribute.Name.Trim();
            }
            catch
            {
                // 有异常直接返回 propertyName
                return propertyName;
            }
        }

        /// <summary>
        /// 根据属性类型推断过滤类型
        /// </summary>
        private FilterType InferFilterTypeFromProperty(PropertyInfo prop)
        {
            var type = prop.PropertyType;

            // 处理可空类型
            var underlyingType = Nullable.GetUnderlyingType(type);
            // A type such as int? is reduced to int, so nullable properties infer the same filter
            // type as non-nullable ones.
            if (underlyingType != null)
            {
                type = underlyingType;
            }

            // Types that match none of the checks below, such as Guid or char, fall through to the
            // String default.
            if (type == typeof(string)) return FilterType.String;
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(DateOnly)) return FilterType.DateRange;
            if (type == typeof(bool)) return FilterType.Bool;
            if (IsNumericType(type)) return FilterType.Number;
            if (type.IsEnum) return FilterType.Enum;

            // 默认字符串
            return FilterType.String;
        }

        /// <summary>
        /// 判断是否为数字类型
        /// </summary>
        private static bool IsNumericType(Type type)
        {
            // char, nint and nuint are not listed, so those types infer a String filter.
            return type == typeof(int) || type == typeof(long) || type == typeof(short) ||
                   type == typeof(byte) || type == typeof(uint) || type == typeof(ulong) ||
                   type == typeof(ushort) || type == typeof(sbyte) || type == typeof(float) ||
                   type == typeof(double) || type == typeof(decimal);
        }
    }
}
