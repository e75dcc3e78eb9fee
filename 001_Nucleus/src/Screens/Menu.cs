/*
 * Keeps a list of sprite menu items with one highlighted at a time. Up and down events move the
 * highlight, and a select event runs the highlighted item's action. Subscriptions are made in the
 * constructor and dropped by Destroy. Items must be added before Initialise, which highlights the
 * first one.
 */
using System;
using System.Collections.Generic;
using Nucleus.Events.Menus;
using Microsoft.Xna.Framework;
using PelraFen;
using PelraFen.Events;
using PelraFen.Utility;
using Microsoft.Xna.Framework.Audio;

namespace Nucleus.Screens
{
    public class Menu
    {
        private readonly List<MenuItem> _menuItems;
        /// <summary>
        /// Index of the highlighted item; it starts at 0 and wraps at both ends of the list.
        /// </summary>
        private int _currentMenuItemIndex;
        private readonly SoundEffect _menuItemChangedSfx;

        public Menu()
        {
            _menuItemChangedSfx = Engine.Instance.LoadContent<SoundEffect>("sounds/menu_blip");
            _menuItems = new List<MenuItem>();

            EventManager.Subscribe<MenuUpEvent>(SelectedPreviousMenuItem);
            EventManager.Subscribe<MenuDownEvent>(SelectNextMenuItem);
            EventManager.Subscribe<MenuSelectEvent>(SelectMenuItem);
        }

        public void Initialise()
        {
            // This throws if no item has been added yet, since index 0 must exist.
            _menuItems[0].ScaleUp();
        }

        public void Destroy()
        {
            EventManager.UnsubscribeAll(this);
        }

        public void AddMenuItem(string spriteName, int x, int y, Action action)
        {
            MenuItem menuItem = new MenuItem
            {
                Sprite = Engine.Instance.LoadContent<Sprite>(spriteName).Clone(false),
                Position = new Vector2(x, y),
                SelectedAction = action
            };

            menuItem.Sprite.Depth = 1;

            _menuItems.Add(menuItem);
        }

        public void UnbindSelectedActionHandlers()
        {
            foreach (MenuItem menuItem in _menuItems)
            {
                // With every action cleared, selecting does nothing, because SelectMenuItem skips
                // null actions.
                menuItem.SelectedAction = null;
            }
        }

        public void Draw()
        {
            foreach (MenuItem menuItem in _menuItems)
            {
                Engine.Instance.AddSpriteToScene(menuItem.Position, menuItem.Sprite);
            }
        }

        private void SelectMenuItem(IEvent obj)
        {
            if (_menuItems[_currentMenuItemIndex].SelectedAction != null)
            {
                _menuItems[_currentMenuItemIndex].SelectedAction();
            }
        }
                
        private void SelectNextMenuItem(IEvent obj)
        {
            // The sound plays and the current item shrinks before the index moves, so only the
            // newly chosen item is scaled up.
            _menuItemChangedSfx.Play();

            _menuItems[_currentMenuItemIndex].ScaleDown();

            _currentMenuItemIndex += 1;

            // Moving down from the last item wraps to the first; with three items, index 2 becomes
            // 0.
            if (_currentMenuItemIndex >= _menuItems.Count)
            {
                _currentMenuItemIndex = 0;
            }

            _menuItems[_currentMenuItemIndex].ScaleUp();
        }

        private void SelectedPreviousMenuItem(IEvent obj)
        {
            _menuItemChangedSfx.Play();

            _menuItems[_currentMenuItemIndex].ScaleDown();
            _currentMenuItemIndex -= 1;

            // Moving up from the first item wraps to the last; with three items, index 0 becomes
            // 2.
            if (_currentMenuItemIndex < 0)
            {
                _currentMenuItemIndex = _menuItems.Count - 1;
            }

            _menuItems[_currentMenuItemIndex].ScaleUp();
        }
    }
}
