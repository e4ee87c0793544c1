/*
 * Holds one gift record as plain fields with matching get/set properties, with no validation or
 * logic between them. An instance is filled either by the full constructor or by the parameterless
 * one followed by property setters, and the class derives from DataInfoBase.
 */
using System;

namespace Lambda {
    public class UserGiftInfo : DataInfoBase {
        private long _giftId;
        private ITEMCATEGORY _itemCategory;
        private string _itemId;
        private string _desc;
        private int _num;
        private long _uniqueId;
        private bool _isOpen;
        /// <summary>
        /// The three dates are nullable, so an instance made with the parameterless constructor, or
        /// given null through a setter, can hold no date; callers must check HasValue before
        /// reading Value.
        /// </summary>
        private DateTime? _rcvDate;
        private DateTime? _openLimit;
        private DateTime? _openDate;

        /// <summary>
        /// Leaves every field at its default: zero ids and count, null strings, false for isOpen,
        /// the enum's zero value for itemCategory and null for all three dates.
        /// </summary>
        public UserGiftInfo() {
        }

        /// <summary>
        /// Takes the dates as non-nullable DateTime, so an instance built here always has all three
        /// dates set, including openDate when isOpen is false.
        /// </summary>
        public UserGiftInfo(long giftId, ITEMCATEGORY itemCategory, string itemId, string desc, int num, long uniqueId, bool isOpen, DateTime rcvDate, DateTime openLimit, DateTime openDate) {
            _giftId = giftId;
            _itemCategory = itemCategory;
            _itemId = itemId;
            _desc = desc;
            _num = num;
            _uniqueId = uniqueId;
            _isOpen = isOpen;
            _rcvDate = rcvDate;
            _openLimit = openLimit;
            _openDate = openDate;
        }

        public long giftId {
            get {
                return _giftId;
            }
            set {
                _giftId = value;
            }
        }

        public ITEMCATEGORY itemCategory {
            get {
                return _itemCategory;
            }
            set {
                _itemCategory = value;
            }
        }

        public string itemId {
            get {
                return _itemId;
            }
            set {
                _itemId = value;
            }
        }

        public string desc {
            get {
                return _desc;
            }
            set {
                _desc = value;
            }
        }

        public int num {
            get {
                return _num;
            }
            set {
                _num = value;
            }
        }

        public long uniqueId {
            get {
                return _uniqueId;
            }
            set {
                _uniqueId = value;
            }
        }

        public bool isOpen {
            get {
                return _isOpen;
            }
            set {
                _isOpen = value;
            }
        }

        public DateTime? rcvDate {
            get {
                return _rcvDate;
            }
            set {
                _rcvDate = value;
            }
        }

        public DateTime? openLimit {
            get {
                return _openLimit;
            }
            set {
                _openLimit = value;
            }
        }

        public DateTime? openDate {
            get {
                return _openDate;
            }
            set {
                _openDate = value;
            }
        }
    }
}
