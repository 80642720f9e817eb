namespace FenveFen {
    // The in-house ("home") ads network: an ad provider that also takes the lists of home ad ids (HomeAdsSettings), which
    // AdsManager tries first on every n-th request.
    public interface IHomeAdsProvider : IAdProvider {

        void SetHomeAdsIDs(ProviderParams param, string[] ids);
    }
}
