using System;
using System.Collections;
using System.Collections.Generic;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    #region Using

  

    #endregion

    /// <summary>
    ///     Class DevicePackageFileItems.
    /// </summary>
    public class DevicePackageFileItems : IEnumerable<DevicePackageFileItem>
    {
        /// <summary>
        /// The list passed in is kept by reference, not copied, so later changes the caller makes
        /// to it show through this collection.
        /// </summary>
        private List<DevicePackageFileItem> _ddPackageFileItems;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DevicePackageFileItems" /> class.
        /// </summary>
        /// <param name="ddPackageFileItems">The dd package file items.</param>
        /// <exception cref="System.ArgumentNullException">ddPackageFileItems</exception>
        public DevicePackageFileItems(List<DevicePackageFileItem> ddPackageFileItems)
        {
            // A null list is rejected here, so the field is set after either constructor runs.
            if (ddPackageFileItems == null)
                throw new ArgumentNullException("ddPackageFileItems");

            _ddPackageFileItems = ddPackageFileItems;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DevicePackageFileItems" /> class.
        /// </summary>
        public DevicePackageFileItems()
        {
            // An empty set is allowed; Count then returns zero.
            _ddPackageFileItems = new List<DevicePackageFileItem>();
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int Count()
        {
            // Count is a method rather than a property, so it is called as Count().
            return _ddPackageFileItems.Count;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.</returns>
        public IEnumerator<DevicePackageFileItem> GetEnumerator()
        {
            return _ddPackageFileItems.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Adds the specified file item.
        /// </summary>
        /// <param name="fileItem">The file item.</param>
        public void Add(Object fileItem)
        {
            // This guard runs only if the field was never assigned; both constructors set it.
            if (_ddPackageFileItems == null)
                _ddPackageFileItems = new List<DevicePackageFileItem>();

            // The "as" cast turns an object of any other type into null and adds that null without
            // any error, so enumerating callers may meet null items.
            _ddPackageFileItems.Add(fileItem as DevicePackageFileItem);
        }


        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format("DEVICE PKG FILE SET: {0}",
                _ddPackageFileItems.Count);
        }
    }
}
