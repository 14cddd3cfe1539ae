/*
 * Offers a lazily created shared instance with the purchase calls the game makes: setup with
 * product ids, buying, restoring and clearing handlers. On Android every body here is empty. Each
 * call returns at once, no handler passed in is invoked, and no purchase takes place.
 */
namespace JaltaBex.Platform {
    public class JaltaBexIAPManager {

        private static JaltaBexIAPManager _instance;

        public static JaltaBexIAPManager current {
            get {
                if (_instance == null) {
                    _instance = new JaltaBexIAPManager();
                }
                return _instance;
            }
        }


        public JaltaBexIAPManager() {

        }

        public void initWithProductArray(bool isTestMode, params string[] idArr) {
        
        }

        public void purchaseProduct(string id, JaltaBexIAPEventHandler evt) {
            
        }

        public void restoreTransactions(JaltaBexIAPEventHandler onRestore, JaltaBexIAPEventHandler onFinish) {
            
        }

        public void removeAllEventListeners() {
        }

    }

}
