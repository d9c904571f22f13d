/*
 * Gives derived classes their MEF imports. Each instance fills its [Import] members in its
 * constructor from one lazily built container that catalogs this assembly and the assembly that
 * holds IServiceContext.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Teldalia.TrafficLane.Checker.Context;

namespace Teldalia.TrafficLane.Client.Platform
{
    /// <summary>
    /// MEF で [Import] を満たすクラスの基底クラスです。
    /// コンストラクタで、クライアントと Checker のアセンブリを対象とする共有コンテナから
    /// 自身のインポートを満たします。
    /// </summary>
    public abstract class BaseComposition
    {
        /// <summary>
        /// アプリケーション全体で一つのコンテナです。Shared のエクスポート（ServiceContext、CheckService、
        /// DialogService）はこのコンテナの中で一つだけ作られます。
        /// </summary>
        private static readonly Lazy<CompositionContainer> Container = new Lazy<CompositionContainer>(() =>
            new CompositionContainer(
                new AggregateCatalog(
                    new AssemblyCatalog(typeof(BaseComposition).Assembly),
                    new AssemblyCatalog(typeof(IServiceContext).Assembly)),
                true));

        protected BaseComposition()
        {
            // This runs before any derived constructor body, so those bodies can already use
            // imported members. The first call anywhere builds the shared container.
            Container.Value.SatisfyImportsOnce(this);
        }
    }
}
