/*
 * IAdProvider variant that also takes an array of IDs for one ProviderParams key.
 */
namespace FenveFen {
    public interface IHomeAdsProvider : IAdProvider {

        void SetHomeAdsIDs(ProviderParams param, string[] ids);
    }
}
