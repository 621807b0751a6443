/*
 * Holds one user's account data as plain get/set properties over private fields, with no checks or
 * conversions. The login panel reads name and the play_record counts from it after a successful
 * sign-in.
 */
namespace AlleTo
{
    public class UserInfo
    {
        private string _ck;
        private int _id;
        private string _name;
        private PlayRecord _playRecord;
        private string _url;
        public string ck
        {
            get
            {
                return _ck;
            }
            set
            {
                _ck = value;
            }
        }
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// Holds the played, liked and banned counts shown after login. It stays null until
        /// assigned, and the login panel reads it without checking.
        /// </summary>
        public PlayRecord play_record
        {
            get
            {
                return _playRecord;
            }
            set
            {
                _playRecord = value;
            }
        }
        public string url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
    }
}
