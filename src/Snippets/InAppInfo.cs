/*
 * Holds in-app product data: InAppInfo keeps a store title, price text, ID and raw product;
 * ManualInAppInfo keeps a locally listed ID and description.
 */
using System.Diagnostics;
namespace Snippets {
    [DebuggerDisplay("{name} {productID} {formattedPrice}")]
    public class InAppInfo {
        public string formattedPrice;
        public string productID;
        public string name;
        public object product;
    }

    [DebuggerDisplay("{productID} {description}")]
    public class ManualInAppInfo {
        public string productID;
        public string description;
    }
}
