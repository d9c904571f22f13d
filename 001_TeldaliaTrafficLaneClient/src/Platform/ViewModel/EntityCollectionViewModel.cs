/*
 * Base view model that keeps an entity list, its default collection view and a single selected
 * entity in step in both directions. Setting SelectedEntity moves the view's current item, and a
 * current-item change in the view writes back to SelectedEntity; equality checks stop this loop
 * after one round. Subclasses react through the virtual hooks. They call
 * NotifyEntityPropertyChanged after changing an entity so the view re-reads it on the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Threading;

namespace Teldalia.TrafficLane.Client.Platform.ViewModel
{
    /// <summary>
    /// エンティティの一覧と、その選択状態を持つ ViewModel のベースクラスです。
    /// </summary>
    /// <typeparam name="T">エンティティの型</typeparam>
    public class EntityCollectionViewModel<T> : ViewModel where T : class
    {
        /// <summary>
        /// 選択されたエンティティ
        /// </summary>
        private T selectedEntity;

        /// <summary>
        /// コンストラクタです。一覧のビューは UI スレッドで作られる必要があります。
        /// </summary>
        public EntityCollectionViewModel()
        {
            Entities = new ObservableCollection<T>();
            SelectedEntities = new ObservableCollection<T>();
            // The default view is shared by every control bound to Entities, so its current item
            // acts as the common selection.
            EntitiesView = CollectionViewSource.GetDefaultView(Entities);
            EntitiesView.CurrentChanged += EntitiesViewCurrentChanged;
        }

        /// <summary>
        /// エンティティの一覧
        /// </summary>
        public ObservableCollection<T> Entities { get; }

        /// <summary>
        /// エンティティの一覧のビュー（現在位置が選択されたエンティティです）
        /// </summary>
        public ICollectionView EntitiesView { get; }

        /// <summary>
        /// 選択されたエンティティ
        /// </summary>
        public T SelectedEntity
        {
            get => selectedEntity;
            set
            {
                // Returns before any side effect when the value is unchanged, which also ends the
                // round trip through CurrentChanged.
                if (!SetProperty(ref selectedEntity, value))
                {
                    return;
                }

                // 一覧の現在位置をあわせる（CurrentChanged から戻ってきた場合は同じ値なので何もしない）
                if (!Equals(EntitiesView.CurrentItem, value))
                {
                    // If value is not in the list, the view is left with no current item, and
                    // CurrentChanged sets SelectedEntity back to null.
                    EntitiesView.MoveCurrentTo(value);
                }

                OnSelectedEntityChanged();
            }
        }

        /// <summary>
        /// 複数選択されたエンティティ（View が一覧の選択とあわせます）
        /// </summary>
        public ObservableCollection<T> SelectedEntities { get; }

        /// <summary>
        /// 次のエンティティがあるか
        /// </summary>
        public bool CanMoveNext => EntitiesView.CurrentPosition >= 0 && EntitiesView.CurrentPosition < Count - 1;

        /// <summary>
        /// 前のエンティティがあるか
        /// </summary>
        public bool CanMovePrevious => EntitiesView.CurrentPosition > 0;

        /// <summary>
        /// 一覧のビューに表示されている件数
        /// </summary>
        private int Count => (EntitiesView as CollectionView)?.Count ?? Entities.Count;

        /// <summary>
        /// 選択されたエンティティが変わったときの処理です。
        /// </summary>
        protected virtual void OnSelectedEntityChanged()
        {
        }

        /// <summary>
        /// 一覧の現在位置が変わったときの処理です。
        /// </summary>
        protected virtual void OnSelectedIndexChanged()
        {
            // Both flags depend on CurrentPosition. With 3 items, position 2 gives CanMoveNext
            // false and CanMovePrevious true.
            OnPropertyChanged(nameof(CanMoveNext));
            OnPropertyChanged(nameof(CanMovePrevious));
        }

        /// <summary>
        /// 選択されたエンティティのプロパティが変わったことを通知します（バインディングが値を読み直します）。
        /// </summary>
        protected virtual void OnEntityPropertyChanged()
        {
            OnPropertyChanged(nameof(SelectedEntity));
        }

        /// <summary>
        /// 指定したエンティティのプロパティが変わったことを一覧に通知し、表示を更新します。
        /// </summary>
        /// <param name="entity">変更されたエンティティ</param>
        protected void NotifyEntityPropertyChanged(T entity)
        {
            // The cast relies on the default view deriving from DispatcherObject. Calls from other
            // threads are marshalled synchronously to the view's owning thread.
            var dispatcher = ((DispatcherObject)EntitiesView).Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => NotifyEntityPropertyChanged(entity));
                return;
            }

            // エンティティは変更通知を持たないので、一覧を作り直して項目を読み直させる
            EntitiesView.Refresh();
            // A refresh can move the current item, so the selection is put back onto it when the
            // two differ.
            if (SelectedEntity != null && !Equals(EntitiesView.CurrentItem, SelectedEntity))
            {
                EntitiesView.MoveCurrentTo(SelectedEntity);
            }

            // Only a change to the selected entity re-notifies SelectedEntity, so bindings on the
            // details re-read.
            if (Equals(entity, SelectedEntity))
            {
                OnEntityPropertyChanged();
            }
        }

        /// <summary>
        /// 一覧の現在位置が変わったとき、選択されたエンティティをあわせます。
        /// </summary>
        private void EntitiesViewCurrentChanged(object sender, EventArgs e)
        {
            // An empty position or a current item that is not a T gives null.
            SelectedEntity = EntitiesView.CurrentItem as T;
            OnSelectedIndexChanged();
        }
    }
}
